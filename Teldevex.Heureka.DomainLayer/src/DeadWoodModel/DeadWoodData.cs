/*
 * Builds the dead wood result for one period of a treatment unit by carrying the previous period's
 * dead wood forward, decomposing it and adding this period's new dead wood. The constructor finds
 * the previous period's result in the result list and deep-copies its per-prediction-unit DeadWood
 * objects. It decomposes the copies and merges them into each unit's new stock, and it can move a
 * further share of every cell out of the stock after final felling or soil preparation. After
 * that, one pass over all prediction units weights their arrays into the stand-level volume,
 * biomass and carbon figures that the properties read. Every figure is fixed in the constructor;
 * nothing is recomputed on later reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.DeadWoodModel
{

    /// <summary>
    /// Dead wood result for one period of a treatment unit. Every aggregate is computed once in the
    /// constructor from per-prediction-unit DeadWood objects, and each result depends on the
    /// previous period's instance in the same result list.
    /// </summary>
    [TreatmentUnitResult(true, true, "Dead Wood", RequiresOtherResults = true, IncludeInInitialState = true)]
    [HelpPage("Dead_Wood_Results", HelpPageType.Help)]
    public class DeadWoodData : ICloneable
    {
        #region Private fields

        /// <summary>
        /// Absolute period number; _periodIndex is the same period counted from the treatment
        /// unit's start period and is the index used in the results list.
        /// </summary>
        private int _period;
        private int _periodIndex;
        /// <summary>
        /// Years of decomposition applied in this period: 5.0 for the current period and any later
        /// one, otherwise the length of the following period.
        /// </summary>
        private double _noOfYears;
        /// <summary>
        /// Dead wood settings for this period, read once from _settings in the constructor and
        /// shared by reference with clones.
        /// </summary>
        private DeadWoodControlTable _dwControlTable;
        private IControlCategory _settings;

        //double dim: positions
        private double[] _volumePosition20;
        /// <summary>
        /// Stand-level volume per position for size class 1 only; index 0 is reported as standing
        /// and index 1 as lying. _volumePosition20 holds the same for size class 2.
        /// </summary>
        private double[] _volumePosition;

        //double dim: decayclass, sizeClass
        private double[][] _volumeDecayClass;
        /// <summary>
        /// Both jagged arrays are indexed [internal decay class][size class]. Two adjacent internal
        /// decay classes make up each reported decay class, e.g. internal 6 and 7 give decay class
        /// 3.
        /// </summary>
        private double[][] _biomassDecayClass;

        //double dim: species, decayclass, this is the internal representation of decomposers
        private double[][] _volPerSpeciesAndDecayClass;

        //Other dead wood values
        private double _carbonStore;

        /// <summary>
        /// Coniferous and deciduous totals are filled only from size class 1 cells, split by
        /// position 0 (standing) or otherwise (lying). They are never reset, so they rely on the
        /// summing pass running exactly once per instance.
        /// </summary>
        private double _volumeStandingConiferous;
        private double _volumeStandingDeciduous;

        private double _volumeLyingConiferous;
        private double _volumeLyingDeciduous;

        //The amount of volume and biomass transferred to the new DeadWood each period based on FinalFelling decomposition parameters
        private IDictionary<Guid, double[]> _additionalDecompositionVolume;
        /// <summary>
        /// Keyed by prediction unit guid; each array holds one value per species class, summed over
        /// all decay classes, size classes and positions.
        /// </summary>
        private IDictionary<Guid, double[]> _additionalDecompositionBiomass;

        #endregion Private fields

        /// <summary>
        /// Dead wood per prediction unit guid, holding the detailed arrays for [internal decay
        /// class, species, size class, position] that every aggregate is summed from.
        /// </summary>
        private Dictionary<Guid, DeadWood> _deadWood;

        #region Public properties

        /// <summary>
        /// Sum of each prediction unit's collected volume, weighted the same way as the other
        /// volumes.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public SpeciesCollection CollectedDeadwoodVolume { get; private set; }

        [System.ComponentModel.Description("Volume of standing dead trees >= 20")]
        [Unit("m³/ha")]
        [DisplayName("Dead Standing Trees >=20cm")]
        public double VolumeStanding20Plus
        {
            // Position 0 of the size class 2 totals.
            get { return _volumePosition20[0]; }
        }

        [System.ComponentModel.Description("Volume of downed dead trees >= 20")]
        [Unit("m³/ha")]
        [DisplayName("Downed Deadwood >=20cm")]
        public double VolumeLying20Plus
        {
            // Position 1 of the size class 2 totals.
            get { return _volumePosition20[1]; }
        }

        [System.ComponentModel.Description("Volume of standing dead trees >= MinDiam")]
        [Unit("m³/ha")]
        [DisplayName("Dead Standing Trees")]
        public double VolumeStanding
        {
            get { return _volumePosition[0]; }
        }

        [System.ComponentModel.Description("Volume dead standing coniferous trees (dbh >= MinDiam)")]
        [Unit("m³/ha")]
        [DisplayName("Dead Standing Trees Coniferous")]
        public double VolumeStandingConiferous
        {
            get { return _volumeStandingConiferous; }
        }

        [System.ComponentModel.Description("Volume dead standing deciduous trees (dbh >= MinDiam)")]
        [Unit("m³/ha")]
        [DisplayName("Dead Standing Trees Deciduous")]
        public double VolumeStandingDeciduous
        {
            get { return _volumeStandingDeciduous; }
        }

        [System.ComponentModel.Description("Volume downed deadwood (decaying logs from trees >= MinDiam)")]
        [Unit("m³/ha")]
        [DisplayName("Downed Deadwood")]
        public double VolumeLying
        {
            get { return _volumePosition[1]; }
        }

        [System.ComponentModel.Description("Volume downed deadwood of coniferous trees (decaying logs from trees >= MinDiam)")]
        [Unit("m³/ha")]
        [DisplayName("Downed Deadwood Coniferous")]
        public double VolumeLyingConiferous
        {
            get { return _volumeLyingConiferous; }
        }

        [System.ComponentModel.Description("Volume downed deadwood of deciduous trees (decaying logs from trees >= MinDiam)")]
        [Unit("m³/ha")]
        [DisplayName("Downed Deadwood Deciduous")]
        public double VolumeLyingDeciduous
        {
            get { return _volumeLyingDeciduous; }
        }
        [System.ComponentModel.Description("Volume of dead wood >= MinDiam")]
        [Unit("m³/ha")]
        [DisplayName("Volume All Decay Classes to Include")]
        public double VolumeDeadWoodTotal
        {
            // Adds size class 1 volume for the decay classes picked in the control table, taking
            // both internal classes of each one.
            get
            {
                var sum = 0.0;
                foreach (DecayClassType decayClass in _dwControlTable.DecayClassToIncludeInTotalVolume.SelectedItems)
                {
                    // Reported decay class k maps to internal classes 2k and 2k+1; e.g. decay
                    // class 2 reads rows 4 and 5.
                    var dc = ((int) decayClass) * 2;
                    //Both standing and lying
                    sum += _volumeDecayClass[dc][1];
                    sum += _volumeDecayClass[dc + 1][1];
                }
                return sum;
            }
        }
        /// <summary>
        /// Total deadwood of minDiam in decayClass 0 in m3sk/ha
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 0")]
        [Unit("m³/ha")]
        [DisplayName("Volume Decayclass 0")]
        public double VolumeDecayClass0
        {
            get
            {
                // Internal decay classes 0 and 1 form reported decay class 0; only size class 1 is
                // counted.
                return _volumeDecayClass[0][1] + _volumeDecayClass[1][1];
            }
        }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 1 in m3sk/ha
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 1")]
        [Unit("m³/ha")]
        [DisplayName("Volume Decayclass 1")]
        public double VolumeDecayClass1
        {
            get
            {
                return _volumeDecayClass[2][1] + _volumeDecayClass[3][1];
            }
        }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 2 in m3sk/ha
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 2")]
        [Unit("m³/ha")]
        [DisplayName("Volume Decayclass 2")]
        public double VolumeDecayClass2
        {
            get
            {
                return _volumeDecayClass[4][1] + _volumeDecayClass[5][1];
            }
        }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 3 in m3sk/ha
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 3")]
        [Unit("m³/ha")]
        [DisplayName("Volume Decayclass 3")]
        public double VolumeDecayClass3
        {
            get
            {
                return _volumeDecayClass[6][1] + _volumeDecayClass[7][1];
            }
        }

        ///<summary>
        ///Total deadwood of minDiam in decayClass 4 in m3sk/ha
        ///</summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 4")]
        [Unit("m³/ha")]
        [DisplayName("Volume Decayclass 4")]
        public double VolumeDecayClass4
        {
            get
            {
                return _volumeDecayClass[8][1] + _volumeDecayClass[9][1];
            }
        }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 0 in m3sk/ha for pine
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 0 for pine")]
        [Unit("m³/ha")]
        [DisplayName("Volume Pine Decayclass 0")]
        [System.ComponentModel.Category("Volume Per Decayclass Pine")]
        public double VolumeDecayClass0Pine { get { return _volPerSpeciesAndDecayClass[0][0]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 1 in m3sk/ha for pine
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 1 for pine")]
        [Unit("m³/ha")]
        [DisplayName("Volume Pine Decayclass 1")]
        [System.ComponentModel.Category("Volume Per Decayclass Pine")]
        public double VolumeDecayClass1Pine { get { return _volPerSpeciesAndDecayClass[0][1]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 2 in m3sk/ha for pine
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 3 for pine")]
        [Unit("m³/ha")]
        [DisplayName("Volume Pine Decayclass 2")]
        [System.ComponentModel.Category("Volume Per Decayclass Pine")]
        public double VolumeDecayClass2Pine { get { return _volPerSpeciesAndDecayClass[0][2]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 3 in m3sk/ha for pine
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 3 for pine")]
        [Unit("m³/ha")]
        [DisplayName("Volume Pine Decayclass 3")]
        [System.ComponentModel.Category("Volume Per Decayclass Pine")]
        public double VolumeDecayClass3Pine { get { return _volPerSpeciesAndDecayClass[0][3]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 4 in m3sk/ha for pine
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 4 for pine")]
        [Unit("m³/ha")]
        [DisplayName("Volume Pine Decayclass 4")]
        [System.ComponentModel.Category("Volume Per Decayclass Pine")]
        public double VolumeDecayClass4Pine { get { return _volPerSpeciesAndDecayClass[0][4]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 0 in m3sk/ha for spruce
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 0 for spruce")]
        [Unit("m³/ha")]
        [DisplayName("Volume Spruce Decayclass 0")]
        [System.ComponentModel.Category("Volume Per Decayclass Spruce")]
        public double VolumeDecayClass0Spruce { get { return _volPerSpeciesAndDecayClass[1][0]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 1 in m3sk/ha for spruce
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 1 for spruce")]
        [Unit("m³/ha")]
        [DisplayName("Volume Spruce Decayclass 1")]
        [System.ComponentModel.Category("Volume Per Decayclass Spruce")]
        public double VolumeDecayClass1Spruce { get { return _volPerSpeciesAndDecayClass[1][1]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 2 in m3sk/ha for spruce
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 2 for spruce")]
        [Unit("m³/ha")]
        [DisplayName("Volume Spruce Decayclass 2")]
        [System.ComponentModel.Category("Volume Per Decayclass Spruce")]
        public double VolumeDecayClass2Spruce { get { return _volPerSpeciesAndDecayClass[1][2]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 3 in m3sk/ha for spruce
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 3 for spruce")]
        [Unit("m³/ha")]
        [DisplayName("Volume Spruce Decayclass 3")]
        [System.ComponentModel.Category("Volume Per Decayclass Spruce")]
        public double VolumeDecayClass3Spruce { get { return _volPerSpeciesAndDecayClass[1][3]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 4 in m3sk/ha for spruce
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 4 for spruce")]
        [Unit("m³/ha")]
        [DisplayName("Volume Spruce Decayclass 4")]
        [System.ComponentModel.Category("Volume Per Decayclass Spruce")]
        public double VolumeDecayClass4Spruce { get { return _volPerSpeciesAndDecayClass[1][4]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 0 in m3sk/ha for Birch
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 0 for Birch")]
        [Unit("m³/ha")]
        [DisplayName("Volume Birch Decayclass 0")]
        [System.ComponentModel.Category("Volume Per Decayclass Birch")]
        public double VolumeDecayClass0Birch { get { return _volPerSpeciesAndDecayClass[2][0]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 1 in m3sk/ha for Birch
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 1 for Birch")]
        [Unit("m³/ha")]
        [DisplayName("Volume Birch Decayclass 1")]
        [System.ComponentModel.Category("Volume Per Decayclass Birch")]
        public double VolumeDecayClass1Birch { get { return _volPerSpeciesAndDecayClass[2][1]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 2 in m3sk/ha for Birch
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 2 for Birch")]
        [Unit("m³/ha")]
        [DisplayName("Volume Birch Decayclass 2")]
        [System.ComponentModel.Category("Volume Per Decayclass Birch")]
        public double VolumeDecayClass2Birch { get { return _volPerSpeciesAndDecayClass[2][2]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 3 in m3sk/ha for Birch
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 3 for Birch")]
        [Unit("m³/ha")]
        [DisplayName("Volume Birch Decayclass 3")]
        [System.ComponentModel.Category("Volume Per Decayclass Birch")]
        public double VolumeDecayClass3Birch { get { return _volPerSpeciesAndDecayClass[2][3]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 4 in m3sk/ha for Birch
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 4 for Birch")]
        [Unit("m³/ha")]
        [DisplayName("Volume Birch Decayclass 4")]
        [System.ComponentModel.Category("Volume Per Decayclass Birch")]
        public double VolumeDecayClass4Birch { get { return _volPerSpeciesAndDecayClass[2][4]; } }

        /// <summary>
        /// Per prediction unit volume taken out of the stock in this period by the extra
        /// decomposition, one value per species class. Exposed by reference, not copied.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public IDictionary<Guid, double[]> AdditionalDecompositionVolumeDueToTreatment { get { return _additionalDecompositionVolume; } }


        /// <summary>
        /// Biomass counterpart of AdditionalDecompositionVolumeDueToTreatment, filled in the same
        /// loop.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public IDictionary<Guid, double[]> AdditionalDecompositionBiomassDueToTreatment { get { return _additionalDecompositionBiomass; } }


        /// <summary>
        /// Total deadwood of minDiam in decayClass 0 in m3sk/ha for other species
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 0 for other species")]
        [Unit("m³/ha")]
        [DisplayName("Volume OtherSpecies Decayclass 0")]
        [System.ComponentModel.Category("Volume Per Decayclass OtherSpecies")]
        public double VolumeDecayClass0Other { get { return _volPerSpeciesAndDecayClass[3][0]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 1 in m3sk/ha for other species
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 1 for other species")]
        [Unit("m³/ha")]
        [DisplayName("Volume OtherSpecies Decayclass 1")]
        [System.ComponentModel.Category("Volume Per Decayclass OtherSpecies")]
        public double VolumeDecayClass1Other { get { return _volPerSpeciesAndDecayClass[3][1]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 2 in m3sk/ha for other species
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 3 for other species")]
        [Unit("m³/ha")]
        [DisplayName("Volume OtherSpecies Decayclass 2")]
        [System.ComponentModel.Category("Volume Per Decayclass OtherSpecies")]
        public double VolumeDecayClass2Other { get { return _volPerSpeciesAndDecayClass[3][2]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 3 in m3sk/ha for other species
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 3 for other species")]
        [Unit("m³/ha")]
        [DisplayName("Volume OtherSpecies Decayclass 3")]
        [System.ComponentModel.Category("Volume Per Decayclass OtherSpecies")]
        public double VolumeDecayClass3Other { get { return _volPerSpeciesAndDecayClass[3][3]; } }

        /// <summary>
        /// Total deadwood of minDiam in decayClass 4 in m3sk/ha for other species
        /// </summary>
        [System.ComponentModel.Description("Volume dead wood >= MinDiam in DecayClass 4 for other species")]
        [Unit("m³/ha")]
        [DisplayName("Volume OtherSpecies Decayclass 4")]
        [System.ComponentModel.Category("Volume Per Decayclass OtherSpecies")]
        public double VolumeDecayClass4Other { get { return _volPerSpeciesAndDecayClass[3][4]; } }

        /// Carbon in deadwood (all trees)
        [System.ComponentModel.Description("Carbon in deadwood (all trees)")]
        [Unit("ton C/ha")]
        [DisplayName("Carbon in Deadwood")]
        public double CarbonStore { get { return _carbonStore; } }
       
        #endregion Public properties

        #region Constructor etc

        /// <summary>
        /// Builds this period's dead wood. Each prediction unit gets a new DeadWood, which holds
        /// the initial stock only in period 0. For later periods, this period's new dead wood is
        /// decomposed for half the period. The previous result's copy is decomposed for the full
        /// period and merged in, and the extra share may then be moved out. The stand totals are
        /// summed last.
        /// </summary>
        public DeadWoodData(TreatmentUnit tUnit, int period, IList<Result> results)
        {
            _period = period;
            // Index of this period within the results list, which starts at the treatment unit's
            // start period.
            _periodIndex = _period - tUnit.StartPeriod;
            // Period settings are looked up by absolute period, while results are looked up by
            // _periodIndex.
            _settings = tUnit.TreatmentControlCategoryArray[period];
            _dwControlTable = (DeadWoodControlTable)_settings.GetControlTable(typeof(DeadWoodControlTable), true);
            _additionalDecompositionVolume = new Dictionary<Guid, double[]>();
            _additionalDecompositionBiomass = new Dictionary<Guid, double[]>();
            CollectedDeadwoodVolume = new SpeciesCollection();
            // Periods from the current one onward use a fixed 5 years; earlier periods use the
            // length of the next period.
            _noOfYears = _period >= tUnit.CurrentPeriod
                ? 5.0
                : tUnit.GetPeriodLength(_period + 1);

            _deadWood = new Dictionary<Guid, DeadWood>();

            // Stays null in period 0 or when this is the first period in the results list; either
            // way no older dead wood is carried forward.
            Dictionary<Guid, DeadWood> prevDeadWood = null;

            if (_period > 0)
            {
                // The first DeadWoodData result of the preceding list entry. The list must hold
                // one for that entry, or the cast or indexing fails.
                DeadWoodData previousDeadWoodResults = _periodIndex <= 0 ? null : (DeadWoodData)results[_periodIndex - 1].Treatment(GetType())[0];
                if (previousDeadWoodResults != null)
                {
                    // Deep copies so that the decomposition and merging below change only this
                    // period's objects and leave the previous result's data as it was.
                    prevDeadWood = clonePredictionUnitsDeadWood(previousDeadWoodResults._deadWood);
                }                
            }

            foreach (PredictionUnit pUnit in tUnit.PredictionUnits)
            {
                Guid pUnitGuid = pUnit.PredictionUnitGuid;

                // Each prediction unit guid must be unique in the treatment unit, since
                // Dictionary.Add throws on a duplicate key.
                _deadWood.Add(pUnitGuid, createNewDeadWood(pUnit));

                // No decomposition in period 0, so the initial stock is reported exactly as loaded
                // or simulated.
                if (_period > 0) //Current Volume added to first period is not zero
                {
                    // Half of _noOfYears, e.g. 2.5 years for a 5-year period, applied to the dead
                    // wood created this period.
                    new Decomposition(_dwControlTable).AssignDecomposition(_deadWood[pUnitGuid], _noOfYears * 0.5); // no of years*0.5 years of decomposition

                    if (prevDeadWood != null)
                    {
                        // Depends only on the treatment unit and period, so every prediction unit
                        // gets the same value.
                        double additionalDecomposition = getAdditionalDecomposition(tUnit, period, results);

                        // The carried-over stock decomposes for the whole period before merging.
                        // Every prediction unit here must also exist in the previous result, or
                        // the indexer throws KeyNotFoundException.
                        new Decomposition(_dwControlTable).AssignDecomposition(prevDeadWood[pUnitGuid], _noOfYears);
                        // Merging happens before the extra share is moved out, so that share is
                        // taken from old and new dead wood alike.
                        _deadWood[pUnitGuid].Merge(prevDeadWood[pUnitGuid]);

                        // Values of zero, or only rounding noise above zero, skip the transfer, so
                        // those units get no entry in the additional-decomposition dictionaries.
                        if (additionalDecomposition > double.Epsilon)
                        {
                            this.assignAdditionalDecompositionDueToFinalFelling(pUnitGuid, _deadWood[pUnitGuid], additionalDecomposition);
                        }
                    }
                }
            }

            sumOverPredictionUnitsAndCalculateCarbonContent(tUnit, results);
        }

        /// <summary>
        /// Returns the share of dead wood to move out of the stock this period, from 0 to 1.
        /// Returns 0 when the feature is disabled. One value comes from the parent area's
        /// treatments this period and another from this unit's own treatments. Each is chosen as
        /// follows: final felling alone gives the no-soil-prep value, final felling with soil
        /// preparation gives the soil-prep value, and soil preparation alone gives a factor derived
        /// from both. When both sources give a value, they are combined with
        /// HMath.CombinedProbability.
        /// </summary>
        private double getAdditionalDecomposition(TreatmentUnit tUnit, int period, IList<Result> results)
        {
            if (!_dwControlTable.EnableAdditionalDecomposition)
            {
                return 0;
            }

            var additionalDecompositionInThisStand = 0.0; //Additional decomposition due to set-aside or a planned treatment

            // Null means the parent area's treatments did not choose a value; this is kept apart
            // from a chosen value of 0.
            var valueSetByFinalFelling = (double?)null;

            //Check if parent caused final felling and/or soil prep last period
            if ((tUnit.IsSetAside || (tUnit.ParentTreatmentUnitGuid.HasValue && tUnit.ParentAreaFellingYears != null)) &&
                tUnit.ParentAreaFellingYears!=null &&
                tUnit.ParentAreaFellingYears.PerformedTreatments.Length > period)
            {
                // Share that soil preparation adds by itself, derived from the set-aside values
                // for felling without and with soil preparation.
                double ff = calculateProbabilityFromCombinedAndOneFactor(_dwControlTable.AdditionalDecompositionSetAsideNoSoilPrep,
                                                                           _dwControlTable.AdditionalDecompositionSetAsideSoilPrep);

                // Indexed by absolute period; the Length check above keeps this index in range.
                TreatmentType[] performedTreatments = tUnit.ParentAreaFellingYears.PerformedTreatments[period];

                bool parentHadFinalFelling = performedTreatments.Any(TreatmentCollection.IsFinalFelling);
                bool parentHadSoilPrep = performedTreatments.Any(TreatmentCollection.IsSoilPreparation);

                if (parentHadFinalFelling)
                {
                    valueSetByFinalFelling = _dwControlTable.AdditionalDecompositionSetAsideNoSoilPrep;
                }

                if (parentHadSoilPrep)
                {
                    // Soil preparation after final felling uses the combined set-aside value; soil
                    // preparation alone uses the derived factor ff.
                    valueSetByFinalFelling = parentHadFinalFelling ? _dwControlTable.AdditionalDecompositionSetAsideSoilPrep : ff;
                }
                // A value chosen from the parent becomes the result unless the unit's own
                // treatments below also choose one.
                if (valueSetByFinalFelling != null)
                {
                    additionalDecompositionInThisStand = valueSetByFinalFelling.Value;
                }
            }

            var valueSetBackupByFinalFelling = (double?)null;

            // Same derivation as ff, but from the final-felling parameters; it is used only when
            // this unit had soil preparation without final felling.
            double combinedBackupAdditionalDecomposition = calculateProbabilityFromCombinedAndOneFactor(_dwControlTable.AdditionalDecompositionFinalFellingNoSoilPrep, 
                _dwControlTable.AdditionalDecompositionFinalFellingSoilPrep);

#region try to get final felling from other source is None
            // Reads the treatments recorded for this period in this unit's own result entry.
            bool didFinalFelling = results[_periodIndex].Treatment<TreatmentData>().Any(t => TreatmentCollection.IsFinalFelling(t.Treatment));

            bool didSoilPrep = results[_periodIndex].Treatment<TreatmentData>().Any(t => TreatmentCollection.IsSoilPreparation(t.Treatment));

            if (didFinalFelling)
            {
                valueSetBackupByFinalFelling = _dwControlTable.AdditionalDecompositionFinalFellingNoSoilPrep;
            }

            if (didSoilPrep)
            {
                // Same choice as for the parent: both treatments give the soil-prep value, soil
                // preparation alone gives the derived factor.
                valueSetBackupByFinalFelling = didFinalFelling ? _dwControlTable.AdditionalDecompositionFinalFellingSoilPrep : combinedBackupAdditionalDecomposition;
            }

            // When only the unit's own treatments chose a value, it replaces any parent value
            // here; the case with both is handled next.
            if(valueSetBackupByFinalFelling != null)
            {
                additionalDecompositionInThisStand = valueSetBackupByFinalFelling.Value;
            }
            #endregion

            // Only when both sources chose a value are they combined rather than one replacing the
            // other.
            if (valueSetByFinalFelling != null && valueSetBackupByFinalFelling != null)
            {
                additionalDecompositionInThisStand = HMath.CombinedProbability(valueSetByFinalFelling.Value, valueSetBackupByFinalFelling.Value);
            }

            return additionalDecompositionInThisStand;
        }

        /// <summary>
        /// Returns x such that 1 - (1 - ff)(1 - x) equals combined, i.e. the share the second
        /// factor adds on top of ff. E.g. ff 0.2 and combined 0.6 give (0.2 - 0.6) / (0.2 - 1) =
        /// 0.5, and 1 - 0.8 * 0.5 = 0.6. Negative results, when combined is below ff, are clamped
        /// to 0.
        /// </summary>
        private double calculateProbabilityFromCombinedAndOneFactor(double ff, double combined)
        {
            // Returning early also avoids dividing by zero when ff is 1.
            if (ff >= 1)
            {   //If the first value is equal to one, the other always yields the same answer
                return 1;
            }
            // Inputs are clamped to 0..1 before the formula, so values outside that range act as
            // the nearest bound.
            ff = HMath.MinMax(0, ff, 1);
            combined = HMath.MinMax(0, combined, 1);

            return HMath.MinMax(0, (ff - combined) / (ff - 1.0), 1);
        }

        /// <summary>
        /// Moves percentToTransfer of every cell out of the prediction unit's stock, summing what
        /// was removed per species class. E.g. with 0.3, a cell of 10 m³ keeps 7 and adds 3 to its
        /// species total. The totals replace any earlier entry for that prediction unit.
        /// </summary>
        private void assignAdditionalDecompositionDueToFinalFelling(Guid predictionUnitGuid, DeadWood deadWood, double percentToTransfer)
        {
            // Rejects shares outside 0..1 before any cell is changed.
            if (percentToTransfer < 0 || percentToTransfer > 1)
            {
                throw new ArgumentOutOfRangeException("percentToTransfer", percentToTransfer, "PercentToTransfer must be between 0 and 1");
            }

            var volumes = deadWood.Volume; //Volume volumes the decomposition will only apply to the part that not is moved ('lying')
            var biomasses = deadWood.Biomass;

            // One slot per species class; decay class, size class and position are summed away.
            var additionalDecomposition = new double[DeadWood.NbSpeciesClasses];
            var additionalDecompositionBiomass = new double[DeadWood.NbSpeciesClasses];

            for (var species = 0; species < DeadWood.NbSpeciesClasses; species++) // For each species           
                for (var decayClass = 0; decayClass < DeadWood.NbInternalDecayClasses; decayClass++)                                
                    for (var sizeClass = 0; sizeClass < DeadWood.NbSizeClasses; sizeClass++)                                
                        for (var pos = 0; pos < DeadWood.NbPositions; pos++)   
                        {
                            var toRemove = volumes[decayClass, species, sizeClass, pos] * percentToTransfer;
                            var toRemoveBiomass = biomasses[decayClass, species, sizeClass, pos] * percentToTransfer;
                            additionalDecomposition[species] += toRemove;
                            additionalDecompositionBiomass[species] += toRemoveBiomass;
                            volumes[decayClass, species, sizeClass, pos] -= toRemove;
                            biomasses[decayClass, species, sizeClass, pos] -= toRemoveBiomass;
                        }

            // Keyed per prediction unit, so repeated calls for one unit keep only the last call's
            // totals.
            _additionalDecompositionVolume[predictionUnitGuid] = additionalDecomposition;
            _additionalDecompositionBiomass[predictionUnitGuid] = additionalDecompositionBiomass;
        }

        /// <summary>
        /// The new DeadWood holds this period's additions; only period 0 also gets the starting
        /// stock from the configured source.
        /// </summary>
        private DeadWood createNewDeadWood(PredictionUnit pUnit)
        {
            var deadWood = new DeadWood(_period, pUnit, _settings);

            if (_period == 0)
            {
                var initialDeadWood = getInitialDeadWood(pUnit);
                deadWood.Add(initialDeadWood);
            }
            return deadWood;
        }

        /// <summary>
        /// Picks the starting stock from the control table's source: database data, a volume for
        /// the chosen simulation level, or an empty stock for None. Any other value throws a
        /// configuration error.
        /// </summary>
        private DeadWood getInitialDeadWood(PredictionUnit pUnit)
        {
            DeadWood initialDeadWood;
            switch (_dwControlTable.DeadWoodSource)
            {
                case DeadWoodSourceType.Database:
                    initialDeadWood = createDeadWoodFromDatabase(pUnit, _dwControlTable);
                    break;
                case DeadWoodSourceType.Simulate:
                    initialDeadWood = new DeadWood(pUnit,
                        DeadWoodControlTable.GetVolumeForSimulationLevel(_dwControlTable.DeadWoodSimulationLevel));
                    break;
                case DeadWoodSourceType.None:
                    initialDeadWood = new DeadWood(pUnit, new List<DeadTree>(), _dwControlTable);
                    break;
                default:
                    throw new HeurekaConfigurationErrorException("Invalid initial dead wood datasource");
            }
            return initialDeadWood;
        }

        /// <summary>
        /// Tries sources in this order: recorded dead trees, then the stand's decay class
        /// distribution, then the stand's total volume. Falls back to an empty stock when none is
        /// present.
        /// </summary>
        private static DeadWood createDeadWoodFromDatabase(PredictionUnit pUnit, DeadWoodControlTable dwSettings)
        {
            // Recorded dead trees take priority even if the stand data also has a distribution or
            // a total.
            if (pUnit.TreatmentUnit.HasDeadTrees)
            {
                return new DeadWood(pUnit, pUnit.DeadTrees, dwSettings);
            }

            var standObjectData = pUnit.TreatmentUnit.StandObjectData;
            if (standObjectData != null)
            {
                if (standObjectData.DeadWoodDecayClassDistributionHasData)
                    return new DeadWood(pUnit, standObjectData.DeadWoodDecayClassDistribution);

                if (standObjectData.DeadWoodTotal != null)
                    return new DeadWood(pUnit, standObjectData.DeadWoodTotal.Value);

            }
            // Same empty stock as the None source.
            return new DeadWood(pUnit, new List<DeadTree>(), dwSettings);
        }



        /// <summary>
        /// Rebuilds the stand-level arrays and adds each prediction unit's cells into them,
        /// weighted by the unit's weight. Size class 0 gives carbon, size class 1 gives the MinDiam
        /// volumes, the coniferous/deciduous split and the per-species table, and size class 2
        /// gives the 20 cm volumes. Biomass per decay class and size class is summed for every size
        /// class.
        /// </summary>
        private void sumOverPredictionUnitsAndCalculateCarbonContent(TreatmentUnit tu, IList<Result> results)
        {

            // New arrays start at zero, so the per-unit sums below begin empty.
            _volumePosition20 = new double[DeadWood.NbPositions];
            _volumePosition = new double[DeadWood.NbPositions];
            
            _volumeDecayClass = new double[DeadWood.NbInternalDecayClasses][];
            _biomassDecayClass = new double[DeadWood.NbInternalDecayClasses][];
            _volPerSpeciesAndDecayClass = new double[DeadWood.NbSpeciesClasses][];
            for (var decayClass = 0; decayClass < DeadWood.NbInternalDecayClasses; decayClass++)
            {
                _volumeDecayClass[decayClass] = new double[DeadWood.NbSizeClasses];
                _biomassDecayClass[decayClass] = new double[DeadWood.NbSizeClasses];
            }
            for (var speciesClass = 0; speciesClass < DeadWood.NbSpeciesClasses; speciesClass++)
            {
                // The per-species table uses the reported decay class count, not the internal one;
                // internal classes are mapped into it below.
                _volPerSpeciesAndDecayClass[speciesClass] = new double[DeadWood.NbDecayClasses];
            }
            _carbonStore = 0;
            

            foreach (PredictionUnit pUnit in tu.PredictionUnits)
            {
                Guid pUnitGuid = pUnit.PredictionUnitGuid;
                DeadWood deadWood = _deadWood[pUnitGuid];
                // E.g. a weight of 500 gives a factor of 0.5, so a cell of 10 becomes 5 in the
                // stand total.
                double weight = pUnit.Weight; // m2 per ha
                double factor = weight*0.001; //dead wood is m3/ha
                double factorBm = weight*0.001; //dead wood biomass is ton/ha

                // Uses the same weight factor as the volume cells.
                CollectedDeadwoodVolume += deadWood.CollectedDeadwoodVolume * factor;
                
                for (int decayClass = 0; decayClass < DeadWood.NbInternalDecayClasses; decayClass++) //for each decayclass  
                {                    
                    // Maps the internal decay class to the reported decay class that indexes the
                    // carbon concentration table and _volPerSpeciesAndDecayClass.
                    var decomDecayClass = (int)Decomposition.GetDecayClassForInternalDecayClass(decayClass);       
                    for (var speciesClass = 0; speciesClass < DeadWood.NbSpeciesClasses; speciesClass++)  //for each species class                    
                        for (int sizeClass = 0; sizeClass < DeadWood.NbSizeClasses; sizeClass++) //for each size class                          
                            for (int position = 0; position < DeadWood.NbPositions; position++) //for each position                              
                            {
                                double vol = deadWood.Volume[decayClass, speciesClass, sizeClass, position] * factor;
                                // Cells whose weighted volume is zero or tiny are skipped
                                // entirely, so their biomass and carbon are not counted either.
                                if (vol < double.Epsilon)
                                {
                                    continue;
                                }
                                _volumeDecayClass[decayClass][sizeClass] += vol;

                                double biomass = deadWood.Biomass[decayClass, speciesClass, sizeClass, position] * factorBm;
                                _biomassDecayClass[decayClass][sizeClass] += biomass;

                                // Carbon comes only from size class 0 biomass. E.g. a
                                // concentration of 50 for this species and decay class and a
                                // biomass of 2 give 0.01 * 50 * 2 = 1.0 ton C/ha.
                                if (sizeClass == 0)
                                {
                                    _carbonStore += 0.01 * DeadWood.GetDeadwoodSpeciesCarbonConcentration((DeadWoodSpeciesGroup)speciesClass)[decomDecayClass] * biomass;
                                }

                                // Feeds VolumeStanding20Plus and VolumeLying20Plus.
                                if (sizeClass == 2)
                                {
                                    _volumePosition20[position] += vol; //only SizeClass == 2
                                }

                                // Size class 1 feeds every MinDiam figure: position totals, the
                                // coniferous/deciduous split and the per-species table.
                                if (sizeClass == 1) //Large and Medium
                                {
                                    _volumePosition[position] += vol;

                                    //group by coniferous and deciduous                                                                                   
                                    if ((speciesClass == 0 || speciesClass == 1)) //Pine and Spruce)
                                    {
                                        // Position 0 counts as standing; every other position
                                        // counts as lying.
                                        if (position == 0)
                                        {
                                            _volumeStandingConiferous += vol;
                                        }
                                        else
                                        {
                                            _volumeLyingConiferous += vol;
                                        }
                                    }
                                    else
                                    {
                                        if (position == 0)
                                        {
                                            _volumeStandingDeciduous += vol;
                                        }
                                        else
                                        {
                                            _volumeLyingDeciduous += vol;
                                        }
                                    }

                                    // Internal decay classes with the same reported class add into
                                    // one slot.
                                    _volPerSpeciesAndDecayClass[speciesClass][decomDecayClass] += vol;
                                }
                            }
                }
            }
        }

        /// <summary>
        /// Including DBH under 10 has changed this method, volume lying resulting from felling cannot be calculated without inefficient looping
        /// </summary>
        /// <param name="pUnit"></param>
        /// <returns></returns>
        public double GetVolumeLyingStems(PredictionUnit pUnit)
        {
            // Sums size class 0 volume at position 1 for one prediction unit, over all species and
            // internal decay classes. It is then scaled by the unit's weight like the stand
            // totals. The unit must be one of this result's prediction units, or the dictionary
            // lookup throws KeyNotFoundException.
            var volumeLying = 0.0;

            DeadWood deadWood = _deadWood[pUnit.PredictionUnitGuid];

            for (int speciesClass = 0; speciesClass < DeadWood.NbSpeciesClasses; speciesClass++)
            {
                for (var decayClass = 0; decayClass < DeadWood.NbInternalDecayClasses; decayClass++)
                {
                    volumeLying += deadWood.Volume[decayClass, speciesClass, 0, 1];
                }
            }

            return volumeLying * pUnit.Weight * 0.001;
        }

        #endregion Methods
               
        #region ICloneable implementation

        /// <summary>
        /// Deep copy: the arrays, the collected volume, each prediction unit's DeadWood and both
        /// additional-decomposition dictionaries are copied. _dwControlTable and _settings stay
        /// shared through MemberwiseClone, and scalar fields are copied by value.
        /// </summary>
        public DeadWoodData Clone()
        {
            var clone = (DeadWoodData)MemberwiseClone();
            clone._volumePosition20 = (double[])_volumePosition20.Clone();
            clone._volumePosition = (double[])_volumePosition.Clone();
            clone.CollectedDeadwoodVolume = CollectedDeadwoodVolume.Clone();
            // Outer arrays are created at the source lengths and the inner rows are cloned one by
            // one below, so no row is shared with the original.
            clone._volumeDecayClass = new double[_volumeDecayClass.Length][];
            clone._biomassDecayClass = new double[_biomassDecayClass.Length][];
            clone._volPerSpeciesAndDecayClass = new double[_volPerSpeciesAndDecayClass.Length][];
            
            for (int i = 0; i < DeadWood.NbInternalDecayClasses; i++)
            {
                clone._volumeDecayClass[i] = (double[])_volumeDecayClass[i].Clone();
                clone._biomassDecayClass[i] = (double[])_biomassDecayClass[i].Clone();
            }

            // The row count comes from the number of DeadWoodSpeciesGroup values.
            for (int i = 0; i < Enum.GetValues(typeof(DeadWoodSpeciesGroup)).Length; i++)
            {
                clone._volPerSpeciesAndDecayClass[i] = (double[])_volPerSpeciesAndDecayClass[i].Clone();
            }

            // Each prediction unit's DeadWood is cloned, so changing the clone's stock leaves this
            // instance's arrays unchanged.
            clone._deadWood = new Dictionary<Guid, DeadWood>();
            foreach (Guid key in this._deadWood.Keys)
            {
                clone._deadWood.Add(key, _deadWood[key].Clone());
            }

            // New dictionaries with copied arrays, so the clone's per-species totals can be
            // replaced or changed independently.
            clone._additionalDecompositionVolume = new Dictionary<Guid, double[]>();
            clone._additionalDecompositionBiomass = new Dictionary<Guid, double[]>();

            foreach (var additionalDecomposition in _additionalDecompositionVolume)
            {
                clone._additionalDecompositionVolume[additionalDecomposition.Key] = copyArray(additionalDecomposition.Value);
            }

            foreach (var additionalDecomposition in _additionalDecompositionBiomass)
            {
                clone._additionalDecompositionBiomass[additionalDecomposition.Key] = copyArray(additionalDecomposition.Value);
            }

            return clone;
        }

        /// <summary>
        /// Copies the elements into a new array of the same length; reference-type elements would
        /// still be shared.
        /// </summary>
        private T[] copyArray<T>(T[] arrIn)
        {
            T[] arrOut = new T[arrIn.Length];
            Array.Copy(arrIn, arrOut, arrIn.Length);

            return arrOut;
        }

        /// <summary>
        /// Clones each prediction unit's DeadWood under the same guid; the constructor uses it so
        /// that the previous period's objects are never decomposed in place.
        /// </summary>
        private static Dictionary<Guid, DeadWood> clonePredictionUnitsDeadWood(Dictionary<Guid, DeadWood> deadWood)
        {
            var clone = new Dictionary<Guid, DeadWood>();

            foreach (var dw in deadWood)
            {
                clone.Add(dw.Key, dw.Value.Clone());
            }

            return clone;
        }

        /// <summary>
        /// Explicit ICloneable version that returns the same deep copy as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
