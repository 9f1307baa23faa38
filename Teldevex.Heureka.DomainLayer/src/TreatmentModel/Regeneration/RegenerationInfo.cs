/*
 * RegenerationInfo pairs a set of matching values (site index species, a site index range, soil
 * moisture and vegetation sets) with a regeneration setup (final felling, method, soil
 * preparation, plant count, species, mortality and selection breeding). It serialises itself
 * through ISerializable, and a stored version number decides how the species to plant is read
 * back. Clone, set-based Equals and a semicolon-separated ToString round out the class.
 * RegenerationMethodsConverter holds static mappings between RegenerationType,
 * RegenerationMethodCode, TreatmentType and species codes, some of which lose information when run
 * in a round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    /// <summary>
    /// Because the class implements ISerializable, the formatter uses GetObjectData and the
    /// (SerializationInfo, StreamingContext) constructor, so the key names in those two members
    /// must stay in step.
    /// </summary>
    [Serializable]
    public class RegenerationInfo : ISerializable, ICloneable, IEquatable<RegenerationInfo>
    {
        #region Fields
        /// <summary>
        /// Nullable so that "no value" can be stored; ToString prints a missing value as "*". It is
        /// serialised under the key "DominantSpecies", not a name matching the field.
        /// </summary>
        private SpeciesGroupCode? _siteIndexSpecies;
        private int? _siMin;
        private int? _siMax;
        /// <summary>
        /// The public constructors always build these sets, so duplicates collapse. The property
        /// setters and the deserialising constructor can still leave them null.
        /// </summary>
        private ISet<SoilMoistureType> _soilMoisture;
        private ISet<VegetationType> _vegetationType;
        private TypeOfFinalFelling _finalFelling;
        private RegenerationMethodCode _regenerationMethod;
        private SoilPreparationTreatmentCode _soilPreparation;
        private int? _numPlants;
        private SpeciesEnumContainer _speciesToPlant;
        private int _mortality;
        private bool? _selectionBreeding;
        /// <summary>
        /// Written first by GetObjectData. The deserialising constructor uses it to choose how
        /// SpeciesToPlant is read: 1 as a plain species code, 2 as a nullable code, and 3 or higher
        /// as the container itself.
        /// </summary>
        private const int Version = 3;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Null moisture and vegetation arguments become empty sets. Planting is the method,
        /// scarification the soil preparation, mortality is 0, and the plant count and selection
        /// breeding stay unset. The species container starts from the regeneration species list,
        /// the same fallback the version 2 reader uses.
        /// </summary>
        public RegenerationInfo()
            : this(null, null, null, null, null, TypeOfFinalFelling.Ordinary, 
                RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 
                null, new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies), 0, null) { }

        /// <summary>
        /// Wraps a single species code in a SpeciesEnumContainer and chains to the main
        /// constructor.
        /// </summary>
        public RegenerationInfo(SpeciesGroupCode? siteIndexSpecies, int? siMin, int? siMax, IEnumerable<SoilMoistureType> moistureType,
                                IEnumerable<VegetationType> vegetationType, TypeOfFinalFelling finalFelling, RegenerationMethodCode regMethod,
                                SoilPreparationTreatmentCode soilPreparation, int? numPlants, SpeciesGroupCode speciesToPlant, int mortality, bool? selectionBreeding) 
            : this(siteIndexSpecies, siMin, siMax, moistureType, vegetationType, finalFelling, regMethod, soilPreparation,
                   numPlants, new SpeciesEnumContainer(speciesToPlant), mortality, selectionBreeding) { }

        public RegenerationInfo(SpeciesGroupCode? siteIndexSpecies, int? siMin, int? siMax, IEnumerable<SoilMoistureType> moistureType, 
                                IEnumerable<VegetationType> vegetationType, TypeOfFinalFelling finalFelling, RegenerationMethodCode regMethod,
                                SoilPreparationTreatmentCode soilPreparation, int? numPlants, SpeciesEnumContainer speciesToPlant, int mortality,
                                bool? selectionBreeding) 
        {
            _siteIndexSpecies = siteIndexSpecies;
            _siMin = siMin;
            _siMax = siMax;
            // Copying into a new HashSet means later changes to the caller's collection do not
            // reach this object. Clone relies on this to get independent sets.
            _soilMoisture = moistureType == null ? new HashSet<SoilMoistureType>() : new HashSet<SoilMoistureType>(moistureType);
            _vegetationType = vegetationType == null ? new HashSet<VegetationType>() : new HashSet<VegetationType>(vegetationType);
            _finalFelling = finalFelling;
            _regenerationMethod = regMethod;
            _soilPreparation = soilPreparation;
            _numPlants = numPlants;
            // The container reference is stored as given, not copied, so Clone and the original
            // share it.
            _speciesToPlant = speciesToPlant;
            _mortality = mortality;
            _selectionBreeding = selectionBreeding;
        }

        public RegenerationInfo(SerializationInfo info, StreamingContext context) {
            int version;
            // Streams from the first version carry no "Version" key. GetInt32 then throws, and the
            // catch treats the stream as version 1.
            try {
                version = info.GetInt32("Version");
            } catch {
                version = 1;
            }

            // Values are fetched as object and cast, so a stored null works for the nullable
            // fields. A null stored for an enum field would throw on the cast.
            _siteIndexSpecies = (SpeciesGroupCode?)info.GetValue("DominantSpecies", typeof(object));
            _siMin = (int?)info.GetValue("SiteIndexMin", typeof(object));
            _siMax = (int?)info.GetValue("SiteIndexMax", typeof(object));
            _finalFelling = (TypeOfFinalFelling)info.GetValue("FinalFelling", typeof(object));
            _regenerationMethod = (RegenerationMethodCode)info.GetValue("RegenerationMethod", typeof(object));
            _soilPreparation = (SoilPreparationTreatmentCode)info.GetValue("SoilPreparation", typeof(object));
            _numPlants = (int?)info.GetValue("NumPlants", typeof(object));
            // For example, a version 1 stream holding Spruce yields new
            // SpeciesEnumContainer(Spruce). A version 2 stream holding null yields the default
            // regeneration species container.
            if (version == 1) {
                var species = (SpeciesGroupCode)info.GetValue("SpeciesToPlant", typeof(object));
                _speciesToPlant = new SpeciesEnumContainer(species);
            } else if (version == 2) {
                var species = (SpeciesGroupCode?)info.GetValue("SpeciesToPlant", typeof(object));
                if (!species.HasValue) {
                    _speciesToPlant = new SpeciesEnumContainer(HeurekaCleaningConfigurationSpecies.RegenerationSpecies);
                } else {
                    _speciesToPlant = new SpeciesEnumContainer(species.Value);
                }
            } else {
                _speciesToPlant = (SpeciesEnumContainer)info.GetValue("SpeciesToPlant", typeof(object));
            }

            // GetObjectData writes these sets as List instances, so they must be cast back to
            // List. A stored null leaves the field null rather than an empty set.
            var soilMoisture = (List<SoilMoistureType>)info.GetValue("SoilMoisture", typeof(object));
            var vegetationType = (List<VegetationType>)info.GetValue("VegetationType", typeof(object));
            if(soilMoisture != null) 
            {
                _soilMoisture = new HashSet<SoilMoistureType>(soilMoisture);
            }
            if(vegetationType != null) 
            {
                _vegetationType = new HashSet<VegetationType>(vegetationType);
            }
            // Unlike "Version", this key is read with no fallback, so a stream without
            // "MortalityRate" makes deserialisation throw.
            _mortality = info.GetInt32("MortalityRate");
            _selectionBreeding = (bool?)info.GetValue("SelectionBreeding", typeof(object));
        }
        #endregion Constructors

        #region Properties
        public SpeciesGroupCode? SiteIndexSpecies {
            get { return _siteIndexSpecies; }
            set {_siteIndexSpecies = value; }
        }

        public int? MinSI {
            get { return _siMin; }
            set { _siMin = value; }
        }

        public int? MaxSI {
            get { return _siMax; }
            set { _siMax = value; }
        }

        public ISet<SoilMoistureType> SoilMoisture {
            get { return _soilMoisture; }
            set { _soilMoisture = value; }
        }

        public ISet<VegetationType> Vegetation {
            get { return _vegetationType; }
            set { _vegetationType = value; }
        }

        public TypeOfFinalFelling FinalFelling {
            get { return _finalFelling; }
            set { _finalFelling = value; }
        }

        public RegenerationMethodCode RegenerationMethod {
            get { return _regenerationMethod; }
            set { _regenerationMethod = value; }
        }

        public SoilPreparationTreatmentCode SoilPreparationTreatment {
            get { return _soilPreparation; }
            set { _soilPreparation = value; }
        }

        public int? NumberOfPlants {
            get { return _numPlants; }
            set { _numPlants = value; }
        }

        public SpeciesEnumContainer SpeciesToPlant {
            get { return _speciesToPlant; }
            set { _speciesToPlant = value; }
        }

        public int MortalityRate {
            get { return _mortality; }
            set { _mortality = value; }
        }

        public bool? SelectionBreeding {
            get { return _selectionBreeding; }
            set { _selectionBreeding = value; }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Always writes the current format, version 3, with SpeciesToPlant stored as the container
        /// object.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)  
        {
            info.AddValue("Version", Version);
            info.AddValue("DominantSpecies", _siteIndexSpecies);
            info.AddValue("SiteIndexMin", _siMin);
            info.AddValue("SiteIndexMax", _siMax);
            // The null-conditional call writes a null set as null, and the reader then leaves that
            // field null.
            info.AddValue("SoilMoisture", _soilMoisture?.ToList());
            info.AddValue("VegetationType", _vegetationType?.ToList());
            info.AddValue("FinalFelling", _finalFelling);
            info.AddValue("RegenerationMethod", _regenerationMethod);
            info.AddValue("SoilPreparation", _soilPreparation);
            info.AddValue("NumPlants", _numPlants);
            info.AddValue("SpeciesToPlant", _speciesToPlant);
            info.AddValue("MortalityRate", _mortality);
            info.AddValue("SelectionBreeding", _selectionBreeding);
        }

        /// <summary>
        /// Passes the fields through the main constructor, which rebuilds both sets as new
        /// HashSets. Enums and nullables are copied by value, but the SpeciesToPlant container is
        /// shared with the original.
        /// </summary>
        public RegenerationInfo Clone()
        {
            return new RegenerationInfo(
                _siteIndexSpecies, _siMin, _siMax, _soilMoisture, _vegetationType, _finalFelling, 
                _regenerationMethod, _soilPreparation, _numPlants, _speciesToPlant, _mortality, _selectionBreeding);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Requires a non-null other and non-null sets on both sides, since SetEquals is called
        /// directly. Moisture and vegetation are compared regardless of order, and nullable fields
        /// match only when both are null or both hold equal values.
        /// </summary>
        public bool Equals(RegenerationInfo other)
        {
            return SiteIndexSpecies == other.SiteIndexSpecies &&
                   MinSI == other.MinSI &&
                   MaxSI == other.MaxSI &&
                   SoilMoisture.SetEquals(other.SoilMoisture) &&
                   Vegetation.SetEquals(other.Vegetation) &&
                   FinalFelling == other.FinalFelling &&
                   RegenerationMethod == other.RegenerationMethod &&
                   SoilPreparationTreatment == other.SoilPreparationTreatment &&
                   NumberOfPlants == other.NumberOfPlants &&
                   SpeciesToPlant.Equals(other.SpeciesToPlant) &&
                   MortalityRate == other.MortalityRate &&
                   SelectionBreeding == other.SelectionBreeding;
        }

        /// <summary>
        /// The first five values are followed by " -&gt; " and the other seven by ";". For example,
        /// no species, SI 20 to 28, no moisture, vegetation {A, B}, Ordinary, Planting,
        /// SoilScarification, 2500 plants, the species, 0 and null give "*;20;28;*;[A;B] -&gt;
        /// Ordinary;Planting;SoilScarification;2500;" then the container's text, then
        /// ";0;ControlTable".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(_siteIndexSpecies.HasValue ? _siteIndexSpecies.Value.ToString() : "*").Append(";");
            sb.Append(_siMin.HasValue ? _siMin.Value.ToString() : "*").Append(";");
            sb.Append(_siMax.HasValue ? _siMax.Value.ToString() : "*").Append(";");
            // Set members are joined with ";" inside brackets, so they can be told apart from the
            // outer separators. A null or empty set prints "*".
            sb.Append(_soilMoisture != null && _soilMoisture.Count > 0 ? string.Format("[{0}]", string.Join(";", _soilMoisture)) : "*").Append(";");
            sb.Append(_vegetationType != null && _vegetationType.Count > 0 ? string.Format("[{0}]", string.Join(";", _vegetationType)) : "*").Append(" -> ");
            sb.Append(_finalFelling).Append(";");
            sb.Append(_regenerationMethod).Append(";");
            sb.Append(_soilPreparation).Append(";");
            sb.Append(_numPlants.HasValue ? _numPlants.ToString() : "*").Append(";");
            sb.Append(_speciesToPlant).Append(";");
            sb.Append(_mortality).Append(";");
            // A missing selection breeding value prints "ControlTable"; true and false print "Yes"
            // and "No".
            sb.Append(_selectionBreeding.HasValue ? (_selectionBreeding.Value ? "Yes" : "No") : "ControlTable");
            return sb.ToString();
        }
        #endregion Public methods
    }

    public static class RegenerationMethodsConverter
    {
        /// <summary>
        /// All four plantation types collapse to Planting, so the species is lost here. A value not
        /// listed throws ArgumentOutOfRangeException.
        /// </summary>
        public static RegenerationMethodCode GetRegenerationMethod(RegenerationType regenerationType) 
        {
            switch (regenerationType) 
            {
                case RegenerationType.Extensive:
                    return RegenerationMethodCode.Extensive;
                case RegenerationType.NaturalRegeneration:
                    return RegenerationMethodCode.SeedTrees;
                case RegenerationType.Sown:
                    return RegenerationMethodCode.Sowing;
                case RegenerationType.SprucePlantation:
                case RegenerationType.PinePlantation:
                case RegenerationType.ContortaPlantation:
                case RegenerationType.DeciduousPlantation:
                    return RegenerationMethodCode.Planting;
                default:
                    throw new ArgumentOutOfRangeException("regenerationType");
            }
        }

        /// <summary>
        /// Gives the species implied by a plantation type; deciduous plantations map to Birch.
        /// Sown, natural and extensive regeneration return the caller's defaultSpecies.
        /// </summary>
        public static SpeciesGroupCode GetRegenerationSpecies(RegenerationType regenerationType, SpeciesGroupCode defaultSpecies)
        {
            switch (regenerationType)
            {
                case RegenerationType.SprucePlantation:
                    return SpeciesGroupCode.Spruce;
                case RegenerationType.PinePlantation:
                    return SpeciesGroupCode.Pine;
                case RegenerationType.ContortaPlantation:
                    return SpeciesGroupCode.Contorta;
                case RegenerationType.DeciduousPlantation:
                    return SpeciesGroupCode.Birch;
                default:
                    return defaultSpecies;
            }
        }

        /// <summary>
        /// Only the Planting method looks at the species. Pine and Larch both give PinePlantation,
        /// Contorta and Spruce get their own types, and any other species gives
        /// DeciduousPlantation. So Larch, planted, maps to PinePlantation, and
        /// GetRegenerationSpecies then returns Pine, not Larch.
        /// </summary>
        public static RegenerationType GetRegenerationType(SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod) 
        {
            if (regenerationMethod == RegenerationMethodCode.Planting) 
            {
                if (speciesToPlant == SpeciesGroupCode.Pine) 
                {
                    return RegenerationType.PinePlantation;
                } 
                if (speciesToPlant == SpeciesGroupCode.Larch) 
                {
                    return RegenerationType.PinePlantation;
                } 
                if (speciesToPlant == SpeciesGroupCode.Contorta) 
                {
                    return RegenerationType.ContortaPlantation;
                } 
                if (speciesToPlant == SpeciesGroupCode.Spruce) 
                {
                    return RegenerationType.SprucePlantation;
                } 
                return RegenerationType.DeciduousPlantation;
            }
            if (regenerationMethod == RegenerationMethodCode.Sowing)
            {
                return RegenerationType.Sown;
            }
            if (regenerationMethod == RegenerationMethodCode.Extensive)
            {
                return RegenerationType.Extensive;
            }
            // Any method other than Planting, Sowing or Extensive, SeedTrees included, ends here.
            return RegenerationType.NaturalRegeneration;
        }

        /// <summary>
        /// Returns null for treatment types that are not regeneration treatments, so callers must
        /// check HasValue.
        /// </summary>
        public static RegenerationMethodCode? GetRegenerationMethodCode(TreatmentType treatmentType) 
        {
            switch (treatmentType) 
            {
                case TreatmentType.Planting:
                    return RegenerationMethodCode.Planting;
                case TreatmentType.ExtensiveRegeneration:
                    return RegenerationMethodCode.Extensive;
                case TreatmentType.NaturalRegeneration:
                    return RegenerationMethodCode.SeedTrees;
                case TreatmentType.Sowing:
                    return RegenerationMethodCode.Sowing;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The default branch maps SeedTrees and any other code to NaturalRegeneration.
        /// GetRegenerationMethodCode maps that back to SeedTrees, so other codes do not survive the
        /// round trip.
        /// </summary>
        public static TreatmentType GetTreatmentType(RegenerationMethodCode regenerationMethod) 
        {
            switch (regenerationMethod) {
                case RegenerationMethodCode.Planting:
                    return TreatmentType.Planting;
                case RegenerationMethodCode.Sowing:
                    return TreatmentType.Sowing;
                case RegenerationMethodCode.Extensive:
                    return TreatmentType.ExtensiveRegeneration;
                default:
                    return TreatmentType.NaturalRegeneration;
            }
        }

        /// <summary>
        /// The default branch covers the four plantation types and any unlisted value, returning
        /// Planting. Unlike GetRegenerationMethod, an unknown value does not throw here.
        /// </summary>
        public static TreatmentType GetTreatmentType(RegenerationType regenerationType) 
        {
            switch (regenerationType) 
            {
                case RegenerationType.Sown:
                    return TreatmentType.Sowing;
                case RegenerationType.NaturalRegeneration:
                    return TreatmentType.NaturalRegeneration;
                case RegenerationType.Extensive:
                    return TreatmentType.ExtensiveRegeneration;
                default:
                    return TreatmentType.Planting;
            }
        }

    }
}
