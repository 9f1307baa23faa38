/*
 * Models one planned or recorded forest treatment: its type, a year offset, an optional treated
 * share of the area, priorities, and at most one matching details object. The public constructors
 * check that the details object suits the type and throw InvalidOperationException if it does not.
 * A private database path builds regeneration details from an extent and an optional species
 * instead. The copy constructor and Clone both give the new treatment its own details instances.
 * Each nested details class offers a copy constructor and an internal Clone for this.
 */
using System;
using System.Linq;
using System.Text;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Thinning = Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public partial class Treatment
    {
        /// <summary>
        /// Year offset used by every constructor that takes no yearOffset argument.
        /// </summary>
        public const double DEFAULT_YEAR_OFFSET = 0.0;

        private TreatmentType _treatmentType;
        /// <summary>
        /// Set to true only by the database constructor; the copy constructor and Clone carry it
        /// over.
        /// </summary>
        private bool _dataBaseOrigin;
        private bool _enforced;
        private double _yearOffset;
        /// <summary>
        /// Null means no share was given; TreatedAreaOrDefault then treats the whole area (1) as
        /// treated.
        /// </summary>
        private double? _treatedArea;
        private double? _priority;
        private double? _thinningPriority;
        private double? _finalFellingPriority;

        /// <summary>
        /// The constructors set at most one of these four details fields, chosen by the treatment
        /// type; the rest stay null.
        /// </summary>
        private FertilizationTreatmentDetails _fertilizationDetails;
        private CuttingTreatmentDetails _cuttingDetails;
        private RegenerationTreatmentDetails _regenerationDetails;
        private CleaningTreatmentDetails _cleaningDetails;
        /// <summary>
        /// Never set by a constructor; it is only assigned through SeedlingAge or copied from
        /// another treatment.
        /// </summary>
        private double? _seedlingAge;

        /// <summary>
        /// Passes null details, so this succeeds only for types that take no details. For example,
        /// Treatment(TreatmentType.Planting) throws, because regeneration types require
        /// RegenerationTreatmentDetails.
        /// </summary>
        public Treatment(TreatmentType treatmentType)
            : this(treatmentType, DEFAULT_YEAR_OFFSET, (ITreatmentDetails)null)
        {
        }

        public Treatment(TreatmentType treatmentType, ITreatmentDetails treatmentDetails)
            : this(treatmentType, DEFAULT_YEAR_OFFSET, treatmentDetails)
        {
        }

        public Treatment(TreatmentType treatmentType, double yearOffset)
            : this(treatmentType, yearOffset, (ITreatmentDetails)null)
        {
        }

        /// <summary>
        /// Picks the details class from the treatment type. The branches are tested in order and
        /// the first match wins. Any type outside every listed group must be given null details.
        /// </summary>
        public Treatment(TreatmentType treatmentType, double yearOffset, ITreatmentDetails treatmentDetails)
        {
            _treatmentType = treatmentType;
            _yearOffset = yearOffset;
            // Regeneration group, tested with a combination of types joined by |. A matching type
            // must come with RegenerationTreatmentDetails.
            if (TreatmentCollection.IsOfTreatmentType(treatmentType, TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration))
            {
                // The as cast gives null both when no details are passed and when details of
                // another class are passed, so either case reaches the throw below.
                _regenerationDetails = treatmentDetails as RegenerationTreatmentDetails;
                if (_regenerationDetails == null)
                {
                    throw new System.InvalidOperationException("RegenerationTreatmentDetails must be specified for regeneration treatments");
                }
            }
            else if (TreatmentCollection.IsOfTreatmentType(treatmentType, TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey))
            {
                _cuttingDetails = treatmentDetails as CuttingTreatmentDetails;
                if (_cuttingDetails == null)
                {
                    throw new System.InvalidOperationException("CuttingTreatmentDetails must be specified for cutting treatments");
                }
            }
            else if (TreatmentCollection.IsOfTreatmentType(treatmentType, TreatmentType.Fertilization))
            {
                _fertilizationDetails = treatmentDetails as FertilizationTreatmentDetails;
                if (_fertilizationDetails == null)
                {
                    throw new System.InvalidOperationException("FertilizationTreatmentDetails must be specified for fertilization treatments");
                }
            }
            else if (treatmentType == TreatmentType.NatureConservationUnderstoreyCleaning)
            {
                _cuttingDetails = treatmentDetails as CuttingTreatmentDetails;
                if (_cuttingDetails == null)
                {
                    throw new System.InvalidOperationException("CuttingTreatmentDetails must be specified for understorey cleaning treatments");
                }
            }
            else if (treatmentType == TreatmentType.Cleaning)
            {
                _cleaningDetails = treatmentDetails as CleaningTreatmentDetails;
                if (_cleaningDetails == null)
                {
                    throw new System.InvalidOperationException("CleaningTreatmentDetails must be specified for cleaning treatments");
                }
            }
            else
            {
                // Types that take no details accept only null here; passing any details object
                // throws.
                if (treatmentDetails != null)
                {
                    throw new System.InvalidOperationException(String.Format("Details cannot be specified for treatment type {0}", treatmentType));
                }
            }
        }

        /// <summary>
        /// Entry point for treatments loaded from the database. It goes through the private
        /// constructor, which marks them with DataBaseOrigin.
        /// </summary>
        internal static Treatment CreateTreatmentFromDatabase(TreatmentType treatmentType, int extent,
            SpeciesGroupCode? regenerationSpecies, double yearOffset)
        {
            return new Treatment(treatmentType, extent, regenerationSpecies, yearOffset);
        }

        /// <summary>
        /// Always creates regeneration details, whatever the type, and passes extent as the sapling
        /// count. For types not listed in the switch, regType keeps its SprucePlantation starting
        /// value.
        /// </summary>
        private Treatment(TreatmentType treatmentType, int extent, SpeciesGroupCode? regenerationSpecies, double yearOffset)
        {
            _treatmentType = treatmentType;
            _dataBaseOrigin = true;
            _yearOffset = yearOffset;
            RegenerationType regType = RegenerationType.SprucePlantation;
            switch (treatmentType)
            {
                case TreatmentType.Planting:
                    // With no species given, planting falls back to spruce for both the plantation
                    // type and the species passed on.
                    if (!regenerationSpecies.HasValue)
                    {
                        regType = RegenerationType.SprucePlantation;
                        regenerationSpecies = SpeciesGroupCode.Spruce;
                    }
                    else
                    {
                        switch (regenerationSpecies.Value)
                        {
                            // Pine and larch both map to a pine plantation.
                            case SpeciesGroupCode.Pine:
                            case SpeciesGroupCode.Larch:
                                regType = RegenerationType.PinePlantation;
                                break;
                            case SpeciesGroupCode.Contorta:
                                regType = RegenerationType.ContortaPlantation;
                                break;
                            case SpeciesGroupCode.Spruce:
                                regType = RegenerationType.SprucePlantation;
                                break;
                            // Any other species group counts as a deciduous plantation, and that
                            // species is still passed on unchanged.
                            default:
                                regType = RegenerationType.DeciduousPlantation;
                                break;
                        }
                    }
                    break;
                // For the non-planting regeneration types the species argument is passed on as
                // given, so it can stay null.
                case TreatmentType.NaturalRegeneration:
                    regType = RegenerationType.NaturalRegeneration;
                    break;
                case TreatmentType.ExtensiveRegeneration:
                    regType = RegenerationType.Extensive;
                    break;
                case TreatmentType.Sowing:
                    regType = RegenerationType.Sown;
                    break;
            }
            _regenerationDetails = new RegenerationTreatmentDetails(regType, extent, regenerationSpecies);
        }

        /// <summary>
        /// Copies every field, including CheckerboardColor. Each non-null details object is rebuilt
        /// through its copy constructor, so the two treatments do not share details instances.
        /// </summary>
        internal Treatment(Treatment t)
        {
            _treatmentType = t._treatmentType;
            _dataBaseOrigin = t._dataBaseOrigin;
            _enforced = t._enforced;
            _yearOffset = t._yearOffset;
            _treatedArea = t._treatedArea;
            _priority = t._priority;
            _thinningPriority = t._thinningPriority;
            _finalFellingPriority = t._finalFellingPriority;
            _seedlingAge = t._seedlingAge;
            CheckerboardColor = t.CheckerboardColor;
            if (t._fertilizationDetails != null)
            {
                _fertilizationDetails = new FertilizationTreatmentDetails(t._fertilizationDetails);
            }
            if (t._regenerationDetails != null)
            {
                _regenerationDetails = new RegenerationTreatmentDetails(t._regenerationDetails);
            }
            if (t._cuttingDetails != null)
            {
                _cuttingDetails = new CuttingTreatmentDetails(t._cuttingDetails);
            }
            if (t._cleaningDetails != null)
            {
                _cleaningDetails = new CleaningTreatmentDetails(t._cleaningDetails);
            }
        }

        public bool DataBaseOrigin
        {
            get { return _dataBaseOrigin; }
        }

        public TreatmentType TreatmentType
        {
            get { return _treatmentType; }
            // Changing the type here does not check the details again, so the stored details may
            // no longer match what the public constructors would require.
            internal set
            {
                _treatmentType = value;
            }
        }

        /// <summary>
        /// Auto property; both the copy constructor and Clone copy it.
        /// </summary>
        public CheckerboardColor CheckerboardColor { get; set; }

        public bool Enforced
        {
            get { return _enforced; }
            set { _enforced = value; }
        }

        public FertilizationTreatmentDetails FertilizationDetails
        {
            get { return _fertilizationDetails; }
        }

        public CuttingTreatmentDetails CuttingDetails
        {
            get { return _cuttingDetails; }
        }

        public RegenerationTreatmentDetails RegenerationDetails
        {
            get { return _regenerationDetails; }
        }

        public CleaningTreatmentDetails CleaningDetails
        {
            get { return _cleaningDetails; }
        }

        /// <summary>
        /// No range check, so any value, including a negative one, is accepted.
        /// </summary>
        public double YearOffset
        {
            get { return _yearOffset; }
            set
            {
                _yearOffset = value;
            }
        }

        /// <summary>
        /// Accepts null or a value from 0 to 1.00001, inclusive. The small margin above 1 lets
        /// rounding noise pass: 1.000005 is stored unchanged, while 1.0001 or -0.1 throws
        /// ArgumentException.
        /// </summary>
        public double? TreatedArea
        {
            get { return _treatedArea; }
            set
            {
                if (value.HasValue)
                {
                if (value.Value < 0.0 || value.Value > 1.00001)
                    {
                        throw new System.ArgumentException("Value has to be null or between 0 and 1");
                    }
                }
                _treatedArea = value;
            }
        }

        /// <summary>
        /// Gives 1 (the whole area) when no share is set, otherwise the stored share. A stored 0.4
        /// returns 0.4.
        /// </summary>
        public double TreatedAreaOrDefault
        {
            get
            {
                if (_treatedArea == null)
                {
                    return 1;
                }
                else
                {
                    return _treatedArea.Value;
                }
            }
        }

        /// <summary>
        /// Plain storage with no validation, like PriorityFinalFellingRegWise and Priority below.
        /// </summary>
        public double? PriorityThinningRegWise
        {
            get { return _thinningPriority; }
            set { _thinningPriority = value; }
        }

        public double? PriorityFinalFellingRegWise
        {
            get { return _finalFellingPriority; }
            set { _finalFellingPriority = value; }
        }

        public double? Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        public double? SeedlingAge
        {
            get { return _seedlingAge; }
            set { _seedlingAge = value; }
        }
        /// <summary>
        /// Builds the text from an optional "Enforced " prefix, the type name and the text of each
        /// non-null details object, each after a space. Cleaning details are not included. For
        /// example, an enforced thinning with intensity 0.25 gives "Enforced Thinning 25".
        /// Non-intensive fertilization adds a space followed by empty text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (_enforced)
            {
                sb.Append("Enforced ");
            }
            sb.Append(_treatmentType.ToString());
            if (_regenerationDetails != null)
            {
                sb.Append(" ").Append(_regenerationDetails.ToString());
            }
            if (_cuttingDetails != null)
            {
                sb.Append(" ").Append(_cuttingDetails.ToString());
            }
            if (_fertilizationDetails != null)
            {
                sb.Append(" ").Append(_fertilizationDetails.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// MemberwiseClone copies the value fields and the CheckerboardColor reference. The details
        /// objects are then replaced by their own clones, so the copy does not share details with
        /// the original.
        /// </summary>
        internal Treatment Clone()
        {
            Treatment t = (Treatment)this.MemberwiseClone();

            if (_cuttingDetails != null)
            {
                t._cuttingDetails = (CuttingTreatmentDetails)_cuttingDetails.Clone();
            }
            if (_fertilizationDetails != null)
            {
                t._fertilizationDetails = (FertilizationTreatmentDetails)_fertilizationDetails.Clone();
            }
            if (_regenerationDetails != null)
            {
                t._regenerationDetails = (RegenerationTreatmentDetails)_regenerationDetails.Clone();
            }
            if (_cleaningDetails != null)
            {
                t._cleaningDetails = (CleaningTreatmentDetails)_cleaningDetails.Clone();
            }
            return t;
        }

        /// <summary>
        /// The details a treatment type takes; the constructor picks the class it needs.
        /// </summary>
        public interface ITreatmentDetails
        {
        }

        /// <summary>
        /// Holds only an intensive flag, set in the constructor and read-only afterwards.
        /// </summary>
        public class FertilizationTreatmentDetails : ITreatmentDetails
        {
            private bool _intensive;

            public bool Intensive
            {
                get { return _intensive; }
            }

            public FertilizationTreatmentDetails(bool intensive)
            {
                _intensive = intensive;
            }
            public FertilizationTreatmentDetails(FertilizationTreatmentDetails copy)
            {
                _intensive = copy._intensive;
            }
            /// <summary>
            /// Prints "Intensive" or an empty string, which is what Treatment.ToString appends.
            /// </summary>
            public override string ToString()
            {
                if (_intensive)
                {
                    return "Intensive";
                }
                else
                {
                    return string.Empty;
                }
            }
            /// <summary>
            /// A shallow copy is a full copy here, because the class holds only a bool.
            /// </summary>
            internal object Clone()
            {
                return MemberwiseClone();
            }
        }

        /// <summary>
        /// Settings for felling-type treatments and understorey cleaning. Only the harvest residue
        /// and stump flags can change after construction.
        /// </summary>
        public class CuttingTreatmentDetails : ITreatmentDetails
        {
            private ThinningSystem _thinningType;
            private Thinning.ThinningNumber _thinningNumber;
            private double _minDiameter;
            private double? _thinningIntensity;

            public ThinningSystem ThinningType
            {
                get { return _thinningType; }
            }

            public Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.ThinningNumber ThinningNumber
            {
                get { return _thinningNumber; }
            }

            public double MinDiameter
            {
                get { return _minDiameter; }
            }

            public double? ThinningIntensity
            {
                get { return _thinningIntensity; }
            }

            public bool HarvestResiduesExtracted { get; set; }

            public bool StumpsExtracted { get; set; }

            /// <summary>
            /// Get-only auto property, so it can be set only in a constructor.
            /// </summary>
            public double UnderstoreyStemsCleaned { get; }

            public bool BiofuelThinning { get; }

            /// <summary>
            /// With the default thinningIntensity of 0, the intensity is stored as 0, not null, so
            /// ToString returns "0" rather than an empty string.
            /// </summary>
            public CuttingTreatmentDetails(double minDiameter, bool harvestResiduesExtracted = false, ThinningSystem thinningType = ThinningSystem.StripRoad, Thinning.ThinningNumber thinNumber = Thinning.ThinningNumber.Unknown, double thinningIntensity = 0, bool stumpsExtracted = false, double understoreyStemsCleaned = 0, bool biofuelThinning = false)
            {
                _thinningType = thinningType;
                _thinningNumber = thinNumber;
                _minDiameter = minDiameter;
                this.HarvestResiduesExtracted = harvestResiduesExtracted;
                StumpsExtracted = stumpsExtracted;
                _thinningIntensity = thinningIntensity;
                this.UnderstoreyStemsCleaned = understoreyStemsCleaned;
                this.BiofuelThinning = biofuelThinning;
            }
            /// <summary>
            /// Calls the first constructor with NotSpecified and Unknown, then clears the intensity
            /// to null, so ToString returns an empty string. This overload takes the understorey
            /// stem count as an int, which is widened to double.
            /// </summary>
            public CuttingTreatmentDetails(double minDiameter, bool harvestResiduesExtracted = false, bool stumpsExtracted = false, int understoreyStemsCleaned = 0, bool biofuelThinning = false)
                : this(minDiameter, harvestResiduesExtracted, thinningType: ThinningSystem.NotSpecified, thinNumber: Thinning.ThinningNumber.Unknown, thinningIntensity: 0, stumpsExtracted: stumpsExtracted, understoreyStemsCleaned: understoreyStemsCleaned, biofuelThinning: biofuelThinning)
            {
                _thinningIntensity = null;
            }

            /// <summary>
            /// Copies every field, including the two get-only properties, which can only be
            /// assigned inside a constructor.
            /// </summary>
            public CuttingTreatmentDetails(CuttingTreatmentDetails copy)
            {
                _thinningType = copy._thinningType;
                _thinningNumber = copy._thinningNumber;
                _thinningIntensity = copy._thinningIntensity;
                _minDiameter = copy._minDiameter;
                this.HarvestResiduesExtracted = copy.HarvestResiduesExtracted;
                StumpsExtracted = copy.StumpsExtracted;
                UnderstoreyStemsCleaned = copy.UnderstoreyStemsCleaned;
                BiofuelThinning = copy.BiofuelThinning;
            }
            /// <summary>
            /// Shows the intensity as a rounded percentage: 0.237 becomes 23.7 and prints "24".
            /// Math.Round rounds midpoints to even by default, so 0.125 gives 12.5, which prints
            /// "12".
            /// </summary>
            public override string ToString()
            {
                if (_thinningIntensity != null)
                {
                    return Math.Round((_thinningIntensity.Value * 100), 0).ToString();
                }
                else
                {
                    return string.Empty;
                }
            }

            /// <summary>
            /// MemberwiseClone is enough, because every field and auto property holds a value type.
            /// </summary>
            internal object Clone()
            {
                return MemberwiseClone();
            }
        }

        /// <summary>
        /// Holds regeneration settings: method, species, sapling count, optional plot id and
        /// optional breeding settings. Only the breeding settings can be replaced after
        /// construction.
        /// </summary>
        public class RegenerationTreatmentDetails : ITreatmentDetails
        {
            private RegenerationType _regenerationType;
            private SpeciesGroupCode _speciesGroup;
            private int _numberOfSaplings;
            private int? _plotId;
            private Teldevex.Heureka.DomainLayer.ProductionModel.BreedingSettings _breedingSettings;

            public RegenerationType RegenerationType
            {
                get { return _regenerationType; }
            }

            public SpeciesGroupCode SpeciesGroup
            {
                get { return _speciesGroup; }
            }

            public int NumberOfSaplings
            {
                get { return _numberOfSaplings; }
            }

            public int? PlotId
            {
                get { return _plotId; }
            }

            /// <summary>
            /// Computed on each read from the breeding settings; None when no settings are
            /// attached.
            /// </summary>
            public BreedingLevel BreedingLevel
            {
                get
                {
                    if (_breedingSettings != null)
                    {
                        return _breedingSettings.GetCalculatedBreedingLevel();
                    }
                    else
                    {
                        return Teldevex.Heureka.DomainLayer.CommonForestModels.BreedingLevel.None;
                    }
                }
            }

            public Teldevex.Heureka.DomainLayer.ProductionModel.BreedingSettings BreedingSettings
            {
                get { return _breedingSettings; }
                set { _breedingSettings = value; }
            }

            /// <summary>
            /// The species defaults to Unknown. A null species is also stored as Unknown, but only
            /// an explicitly Unknown species, given or defaulted, is then derived from the
            /// plantation type below.
            /// </summary>
            public RegenerationTreatmentDetails(RegenerationType regenerationType, int numberOfSaplings, SpeciesGroupCode? speciesGroup = SpeciesGroupCode.Unknown, int? plotId = null, Teldevex.Heureka.DomainLayer.ProductionModel.BreedingSettings breedingSettings = null)
            {
                _regenerationType = regenerationType;
                _numberOfSaplings = numberOfSaplings;
                _plotId = plotId;
                BreedingSettings = breedingSettings;
                _speciesGroup = speciesGroup == null ? SpeciesGroupCode.Unknown : speciesGroup.Value;
                SpeciesGroupCode? speciesGroupOrNull = speciesGroup;
                var speciesGroupUnknown = SpeciesGroupCode.Unknown;
                // A lifted comparison: a null speciesGroup does not equal Unknown, so passing null
                // skips the mapping. Omitting the argument triggers it. For example,
                // (PinePlantation, 2000) ends with Pine, while (PinePlantation, 2000, null) stays
                // Unknown.
                if (speciesGroupOrNull == speciesGroupUnknown)
                {
                    // Only the four plantation types map to a species. NaturalRegeneration,
                    // Extensive and Sown keep Unknown.
                    if (regenerationType == RegenerationType.PinePlantation)
                    {
                        _speciesGroup = SpeciesGroupCode.Pine;
                    }
                    if (regenerationType == RegenerationType.SprucePlantation)
                    {
                        _speciesGroup = SpeciesGroupCode.Spruce;
                    }
                    if (regenerationType == RegenerationType.ContortaPlantation)
                    {
                        _speciesGroup = SpeciesGroupCode.Contorta;
                    }
                    if (regenerationType == RegenerationType.DeciduousPlantation)
                    {
                        _speciesGroup = SpeciesGroupCode.OtherBroadleaf;
                    }
                }
            }

            /// <summary>
            /// The copy shares the same BreedingSettings instance as the source. Clone below gives
            /// the copy its own instance instead.
            /// </summary>
            public RegenerationTreatmentDetails(RegenerationTreatmentDetails copy)
            {
                _regenerationType = copy.RegenerationType;
                _numberOfSaplings = copy._numberOfSaplings;
                _plotId = copy._plotId;
                _speciesGroup = copy._speciesGroup;
                this.BreedingSettings = copy._breedingSettings;
            }

            /// <summary>
            /// Prints only the sapling count, for example "2500".
            /// </summary>
            public override string ToString()
            {
                return new StringBuilder(_numberOfSaplings.ToString()).ToString();
            }

            /// <summary>
            /// After the shallow copy, the breeding settings are cloned so the copy and the
            /// original do not share them.
            /// </summary>
            internal object Clone()
            {
                var c = (RegenerationTreatmentDetails)this.MemberwiseClone();
                if (this.BreedingSettings != null)
                {
                    c.BreedingSettings = this.BreedingSettings.Clone();
                }
                return c;
            }

        }

        /// <summary>
        /// Records what a cleaning removed: stems cut per species plus the arithmetic mean height
        /// and diameter of the cut stems.
        /// </summary>
        public class CleaningTreatmentDetails : ITreatmentDetails
        {
            public SpeciesCollection StemsCut { get; private set; }
            /// <summary>
            /// Computed from StemsCut on every read, so it follows any change made to that
            /// collection.
            /// </summary>
            public double StemsCutTotal { get { return StemsCut.GetTotal(); } }

            public double ArithmeticMeanHeightCut { get; private set; }
            public double ArithmeticMeanDiameterCut { get; private set; }

            public CleaningTreatmentDetails(SpeciesCollection stemsCut, double arithmeticMeanHeight, double arithmeticMeanDiameter)
            {
                StemsCut = stemsCut;

                ArithmeticMeanHeightCut = arithmeticMeanHeight;
                ArithmeticMeanDiameterCut = arithmeticMeanDiameter;
            }

            /// <summary>
            /// Clones the StemsCut collection instead of sharing it; the two means are plain
            /// values.
            /// </summary>
            public CleaningTreatmentDetails(CleaningTreatmentDetails ctd)
            {
                StemsCut = ctd.StemsCut.Clone();
                ArithmeticMeanHeightCut = ctd.ArithmeticMeanHeightCut;
                ArithmeticMeanDiameterCut = ctd.ArithmeticMeanDiameterCut;
            }

            /// <summary>
            /// Uses the copy constructor, so a cloned treatment gets its own StemsCut collection.
            /// </summary>
            internal object Clone()
            {
                return new CleaningTreatmentDetails(this);
            }
        }
    }
}
