using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;


namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    [Serializable()]
    public class RegenerationSettingsManager : ICloneable, ISerializable, IEquatable<RegenerationSettingsManager>
    {
        #region Fields

        private IList<RegenerationInfo> _regInfoList;
        private RegenerationInfo _defaultRegInfo;
        private IList<PlantsForSiteIndexSpeciesInfo> _plantInfoList;
        private PlantsForSiteIndexSpeciesInfo _defaultPlantInfo;
        #endregion Fields

        #region Constructors
        public RegenerationSettingsManager()
        {
            _regInfoList = new List<RegenerationInfo>();
            _plantInfoList = new List<PlantsForSiteIndexSpeciesInfo>();
            _defaultRegInfo = new RegenerationInfo();
            _defaultPlantInfo = new PlantsForSiteIndexSpeciesInfo();

            // The default pine and spruce rules go into the list, and the empty default plant info
            // is used when none of them matches.
            GetDefaultPlantInfo();
        }
        #endregion Constructors

        #region Properties
        public IList<RegenerationInfo> RegenerationInfos
        {
            get
            {
                var returnInfos = new List<RegenerationInfo>(_regInfoList);
                // The returned list is a new copy with the default appended last; changing it has
                // no effect until it is assigned back.
                returnInfos.Add(_defaultRegInfo);
                return returnInfos;
            }
            set
            {
                // The last entry of the assigned list becomes the default rule; its selection
                // criteria are cleared so it can match anything. An empty list keeps the current
                // rules, because only the copy is replaced.
                _regInfoList = new List<RegenerationInfo>(value);

                if (_regInfoList.Count > 0)
                {
                    // The default is the same object as in the input list, so clearing its
                    // criteria also changes the caller's object.
                    _defaultRegInfo = _regInfoList.Last();

                    _regInfoList.RemoveAt(_regInfoList.Count - 1);
                    _defaultRegInfo.SiteIndexSpecies = null;
                    _defaultRegInfo.MinSI = null;
                    _defaultRegInfo.MaxSI = null;
                    _defaultRegInfo.Vegetation = null;
                    _defaultRegInfo.SoilMoisture = null;
                }
            }
        }

        public List<PlantsForSiteIndexSpeciesInfo> PlantInfos
        {
            get
            {
                // A new copy with the default appended last, so the setter can split it off again.
                var returnInfos = new List<PlantsForSiteIndexSpeciesInfo>(_plantInfoList);
                returnInfos.Add(_defaultPlantInfo);
                return returnInfos;
            }
            set
            {
                // Unlike RegenerationInfos, the assigned list is stored itself, not a copy, so
                // removing the last entry also shortens the caller's list. The list must not be
                // null.
                _plantInfoList = value;

                if (_plantInfoList.Count > 0)
                {
                    _defaultPlantInfo = _plantInfoList.Last();

                    _plantInfoList.RemoveAt(_plantInfoList.Count - 1);
                    _defaultPlantInfo.PlantedSpecies = null;
                    _defaultPlantInfo.SIMin = null;
                    _defaultPlantInfo.SIMax = null;
                }
            }
        }
        #endregion Properties

        #region Methods
        public TypeOfFinalFelling GetFinalFelling(SpeciesGroupCode treeType, double siteIndex, SoilMoistureType soilMoisture, VegetationType vegetationType)
        {
            var regInfo = getRegenerationInfo(treeType, siteIndex, soilMoisture, vegetationType);
            return regInfo.FinalFelling;
        }

        public int GetMortalityRate(SpeciesGroupCode treeType, double siteIndex, SoilMoistureType soilMoisture, VegetationType vegetationType)
        {
            var regInfo = getRegenerationInfo(treeType, siteIndex, soilMoisture, vegetationType);
            return regInfo.MortalityRate;
        }

        /// <summary>
        /// Return a RegenerationSpecification built from the first regeneration setting that matches.
        /// </summary>
        public RegenerationSpecification GetFirstMatch(SpeciesGroupCode siteIndexSpecies,
            SpeciesGroupCode regenerationSpecies, double siteIndex, SoilMoistureType soilMoisture, VegetationType vegetationType, TreatmentModelControlTable table)
        {
            // The lookup uses the site-index species; the species to plant is resolved afterwards
            // from the rule's SpeciesToPlant container.
            var regInfo = getRegenerationInfo(siteIndexSpecies, siteIndex, soilMoisture, vegetationType);
            var speciesEnumContainer = regInfo.SpeciesToPlant;
            // Stays Unknown if the container holds some other enum type, and then the plant lookup
            // falls back to rules without species or to the default.
            SpeciesGroupCode speciesToPlant = SpeciesGroupCode.Unknown;

            if (speciesEnumContainer.EnumType == typeof(HeurekaCleaningConfigurationSpecies))
            {
                switch (speciesEnumContainer.ConfigurationSpecies)
                {
                    case HeurekaCleaningConfigurationSpecies.RegenerationSpecies:
                        speciesToPlant = regenerationSpecies;
                        break;
                    case HeurekaCleaningConfigurationSpecies.SiteIndexSpecies:
                        speciesToPlant = siteIndexSpecies;
                        break;
                }
            }
            else if (speciesEnumContainer.EnumType == typeof(SpeciesGroupCode))
            {
                speciesToPlant = speciesEnumContainer.SpeciesGroupCode;
            }
            else if (speciesEnumContainer.EnumType == typeof(SpeciesCode))
            {
                speciesToPlant = SpeciesCodeConverter.GetSpeciesGroupCode(speciesEnumContainer.SpeciesCode);
            }

            Tuple<int, double?> plantInfo = NumPlantsForSiteIndexSpeciesAndSI(speciesToPlant, siteIndex);

            // A count or breeding flag given on the rule takes precedence over the plants info and
            // the control table.
            var numPlantsToPlant = regInfo.NumberOfPlants ?? plantInfo.Item1;
            var useBreeding = regInfo.SelectionBreeding ?? table.UseBreeding;
            var regMethod = regInfo.RegenerationMethod;

            // if regenerationMethod is not specified we need to extract it from TypeOfFinalFelling.
            if (regInfo.FinalFelling == TypeOfFinalFelling.SeedTree || ((int)regMethod) == 0)
            {
                // if Final felling is Seed tree regeneration method must be seed trees.
                regMethod = RegenerationMethodCode.SeedTrees;
            }

            var breeding = new BreedingSettings(useBreeding, null);

            return new RegenerationSpecification(table.NumberOfSeedTrees, numPlantsToPlant, regMethod, speciesToPlant, regInfo.SoilPreparationTreatment, true, breeding, plantInfo.Item2);
        }

        /// <summary>
        /// Return the number of plants to be planted for plantedSpecies on a site with site index <paramref name="si"/>.
        /// 
        /// Settings are taken from _plantInfoList. If plantedSpecies or si is not found in list default value is returned.
        /// </summary>
        /// <param name="plantedSpecies"></param>
        /// <param name="si"></param>
        /// <returns>and item 1 of Tuple contains the num plants to be planted and item2 the age of the regenerating plants when planting shall be done</returns>
        internal Tuple<int, double?> NumPlantsForSiteIndexSpeciesAndSI(SpeciesGroupCode plantedSpecies, double si)
        {
            var numPlants = _defaultPlantInfo.NumPlants;
            double? age = _defaultPlantInfo.SeedlingAge;

            // Rules are compared against the rounded integer site index, so a rule for 15 to 18
            // covers 14.5 up to just under 18.5.
            int siteIndex = getClosestSiteIndex(si);

            // The first matching rule wins, so rule order decides which one applies. If none
            // matches, the default values above are returned.
            foreach (PlantsForSiteIndexSpeciesInfo plantInfo in _plantInfoList)
            {
                // An info without planted species is used as it is.
                if (plantInfo.PlantedSpecies.Any())
                {
                    // check that plantedSpecies is equal.
                    if (!plantInfo.PlantedSpecies.Contains(plantedSpecies))
                        continue;

                    // check that Site index is valid
                    if (
                        (plantInfo.SIMin.HasValue && plantInfo.SIMin > siteIndex) ||
                        (plantInfo.SIMax.HasValue && plantInfo.SIMax < siteIndex))
                        continue;
                }

                numPlants = plantInfo.NumPlants;
                age = plantInfo.SeedlingAge;
                break;
            }
            return new Tuple<int, double?>(numPlants, age);
        }

        private int getClosestSiteIndex(double siteIndex)
        {
            // Rounds half up for non-negative site indices, e.g. 22.5 gives 23 and 22.4 gives 22.
            // Negative values truncate toward zero instead.
            return (int)(siteIndex +0.5);
        }

        public RegenerationSettingsManager Clone()
        {
            // The constructor adds the default plant rules, so the plant list is replaced below to
            // hold only copies of this instance's rules.
            RegenerationSettingsManager obj = new RegenerationSettingsManager();
            obj._regInfoList = new List<RegenerationInfo>();
            foreach (RegenerationInfo info in _regInfoList)
            {
                obj._regInfoList.Add(info.Clone());
            }
            obj._defaultRegInfo = _defaultRegInfo.Clone();

            obj._plantInfoList = new List<PlantsForSiteIndexSpeciesInfo>();
            foreach (PlantsForSiteIndexSpeciesInfo info in _plantInfoList)
            {
                obj._plantInfoList.Add(info.Clone());
            }
            obj._defaultPlantInfo = _defaultPlantInfo.Clone();

            return obj;
        }

        /// <summary>
        /// Adds the default planting rules for pine and spruce, number of plants by site index.
        /// </summary>
        private void GetDefaultPlantInfo()
        {
            var pine = new List<SpeciesGroupCode> { SpeciesGroupCode.Pine };
            var spruce = new List<SpeciesGroupCode> { SpeciesGroupCode.Spruce };
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(pine, null, 14, 1700));
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(pine, 15, 18, 1900));
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(pine, 19, 22, 2300));
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(pine, 23, 26, 2600));
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(pine, 27, null, 3000));

            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(spruce, null, 18, 1500));
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(spruce, 19, 22, 1700));
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(spruce, 23, 26, 2000));
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(spruce, 27, 30, 2300));
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(spruce, 31, 34, 2500));
            _plantInfoList.Add(new PlantsForSiteIndexSpeciesInfo(spruce, 35, null, 2800));
        }

        private RegenerationInfo getRegenerationInfo(SpeciesGroupCode treeType, double siteIndex, SoilMoistureType soilMoisture, VegetationType vegetationType)
        {
            RegenerationInfo returnInfo = null;

            int si = getClosestSiteIndex(siteIndex);

            // The first matching rule wins; an empty SoilMoisture or Vegetation list accepts any
            // value. If none matches, the default rule is returned, so the result is never null.
            foreach (RegenerationInfo regInfo in _regInfoList)
            {
                // check that specie is valid, If specie is not specified then anything is valid
                if (regInfo.SiteIndexSpecies != null && regInfo.SiteIndexSpecies != treeType)
                    continue;
                // Check if SI limits are valid
                if ((regInfo.MinSI != null && regInfo.MinSI > si) ||
                    (regInfo.MaxSI != null && regInfo.MaxSI < si))
                    continue;
                // Check if valid soil moisture
                if (regInfo.SoilMoisture.Count != 0 && !regInfo.SoilMoisture.Contains(soilMoisture))
                    continue;
                // Check if valid vegetatopn type.
                if (regInfo.Vegetation.Count != 0 && !regInfo.Vegetation.Contains(vegetationType))
                    continue;

                // Valid settings.
                returnInfo = regInfo;
                break;
            }
            return returnInfo ?? _defaultRegInfo;
        }
        #endregion Methods

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #region Serialization

        protected RegenerationSettingsManager(SerializationInfo info, StreamingContext context)
        {
            // The read order must match GetObjectData exactly: default rule, count, rules, default
            // plant info, count, plant infos.
            using (var reader = SerializationReader.GetReader(info))
            {
                _defaultRegInfo = (RegenerationInfo)reader.ReadObject(null);

                int entries = reader.ReadInt32();
                _regInfoList = new List<RegenerationInfo>();
                for (int i = 0; i < entries; i++)
                {
                    _regInfoList.Add((RegenerationInfo)reader.ReadObject(null));
                }

                _defaultPlantInfo = (PlantsForSiteIndexSpeciesInfo)reader.ReadObject(null);
                entries = reader.ReadInt32();
                _plantInfoList = new List<PlantsForSiteIndexSpeciesInfo>();
                for (int i = 0; i < entries; i++)
                {
                    _plantInfoList.Add((PlantsForSiteIndexSpeciesInfo)reader.ReadObject(null));
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                // Defaults are written before their lists, which the deserialising constructor
                // relies on.
                writer.WriteObject(_defaultRegInfo);

                writer.Write(_regInfoList.Count);
                foreach (var info1 in _regInfoList)
                {
                    writer.WriteObject(info1);
                }

                writer.WriteObject(_defaultPlantInfo);
                writer.Write(_plantInfoList.Count);
                foreach (var info2 in _plantInfoList)
                {
                    writer.WriteObject(info2);
                }

                writer.AddToInfo(info);
            }
        }
        #endregion Serialization

        /// <summary>
        /// Text listing of the regeneration and plant settings.
        /// </summary>
        /// <returns>settings.</returns>
        public override string ToString()
        {
            var str = new StringBuilder();
            str.AppendLine("Regeneration settings");
            foreach (var info in _regInfoList)
            {
                str.AppendLine(info.ToString());
            }
            str.AppendLine(_defaultRegInfo.ToString()).AppendLine();

            str.AppendLine("Plant settings");
            foreach (var info in _plantInfoList)
            {
                str.AppendLine(info.ToString());
            }
            str.AppendLine(_defaultPlantInfo.ToString()).AppendLine();
            return str.ToString();
        }

        /// <returns>Hashcode.</returns>
        public override int GetHashCode()
        {
            // The hash comes from the text listing, so equality depends on what each info's
            // ToString contains.
            return ToString().GetHashCode();
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var objAsRegenerationSettingsManager = obj as RegenerationSettingsManager;
            if (objAsRegenerationSettingsManager == null)
            {
                return false;
            }

            return Equals(objAsRegenerationSettingsManager);
        }

        /// <inheritdoc />
        public bool Equals(RegenerationSettingsManager other)
        {
            if (other == null)
            {
                return false;
            }

            // Two managers count as equal when their text listings have the same hash, so a hash
            // collision also counts as equal.
            return GetHashCode() == other.GetHashCode();
        }

    }

    class RegenerationSettingsConverter
    {



        public static void Convert(List<PlantDistribution> plants, RegenerationSettingsManager regManager, bool clearPlantInfos = true)
        {
            // Leaves one empty plant info, which the PlantInfos setter takes as the default, so
            // the converted plans replace all existing plant rules.
            if (clearPlantInfos)
            {
                var defaultPlant = new List<PlantsForSiteIndexSpeciesInfo>();
                defaultPlant.Add(new PlantsForSiteIndexSpeciesInfo());
                regManager.PlantInfos = defaultPlant;
            }
            foreach (PlantDistribution dist in plants)
            {
                convert(dist, regManager);
            }
        }

        /// <summary>
        /// Convert for one specific PlantDist to fit RegenerationSettingsManager.
        /// </summary>
        /// <param name="plantDist"></param>
        /// <param name="regManager"></param>
        private static void convert(PlantDistribution plantDist, RegenerationSettingsManager regManager )
        {
            int dominatedPlantInsertIndex = 0;
            
            IList<RegenerationInfo> regInfos = regManager.RegenerationInfos;
            List < PlantsForSiteIndexSpeciesInfo > plantInfos = regManager.PlantInfos;

            // In plantDist.Values we store the changes in PlantationStrategies based on sites
            // add the different SIs to a list, sort it so that settings can be replaced and added to Regeneration model
            List<int> siteIndexList = new List<int>(plantDist.Values.Keys);
            siteIndexList.Sort();
            for(int i = 0; i < siteIndexList.Count; i++)
            {
                // get previous and next if existing
                int iThSI = siteIndexList[i];
                // -1 marks a missing neighbour, so the first key gets no lower bound and the last
                // no upper bound.
                int prevSI = i > 0 ? siteIndexList[i-1] : -1;
                int nextSI = i < siteIndexList.Count - 1 ? siteIndexList[i+1] : -1;

                int? minSI = null;
                int? maxSI = null;

                if (prevSI > -1)
                {
                    // Lower bound is one above the integer midpoint to the previous key. Example:
                    // keys 20 and 24 give this rule a MinSI of 23 and the previous rule a MaxSI of
                    // 22, so the ranges never overlap.
                    minSI = (iThSI + prevSI) / 2 + 1;
                }
                if (nextSI > -1)
                {
                    maxSI = (iThSI + nextSI) / 2;
                }

            
                var currentPlantDistValues = plantDist.Values[siteIndexList[i]];

                bool isSeedtrees = currentPlantDistValues.RegenerationMethod == RegenerationMethodCode.SeedTrees;
                var newPlantInfo = new PlantsForSiteIndexSpeciesInfo(new List<SpeciesGroupCode> { currentPlantDistValues.SpeciesToPlant }, minSI, maxSI, currentPlantDistValues.NumberOfTreesToPlant);
                bool dominatingAdded;

                // Add plants info only if plan is for the dominating species
                if (plantDist.DominatingSpecies != currentPlantDistValues.SpeciesToPlant)
                {
                    dominatingAdded = false;
                }
                else // The DominatingSpecies rule gets its site index limits from the plants info
                {
                    dominatingAdded = true;
                    // Inserted just before the last entry, because the PlantInfos setter treats
                    // the last entry as the default.
                    plantInfos.Insert(plantInfos.Count - 1, newPlantInfo);
                }
                // Add new Regeneration info for the specie that needs to be planted.
                var dominatingSpecies = plantDist.DominatingSpecies;
                var minSIToSet = dominatingAdded ? null : minSI;
                var maxSIToSet = dominatingAdded ? null : maxSI;
                var vegetationTypeInfo = new List<VegetationType>();
                var soilMoistureInfo = new List<SoilMoistureType>();
                // A seed-tree plan gives 1 and any other plan 0, and the same value is also cast
                // to TypeOfFinalFelling below.
                var mortalityRate = isSeedtrees ? 1 : 0;
                var regenerationMethod = isSeedtrees ? RegenerationMethodCode.Sowing : currentPlantDistValues.RegenerationMethod;
                var soilPreparation = currentPlantDistValues.SoilPreparationTreatment;
                // Left null for the dominating species so the number of plants comes from the
                // plants info added above.
                var plantingNumberInTestSpecification = dominatingAdded ? (int?)null : currentPlantDistValues.NumberOfTreesToPlant;

                var regInfo = new RegenerationInfo(
                        dominatingSpecies,
                        minSIToSet,
                        maxSIToSet,
                        soilMoistureInfo,
                        vegetationTypeInfo,
                        (TypeOfFinalFelling)mortalityRate,
                        regenerationMethod,
                        soilPreparation,
                        plantingNumberInTestSpecification,
                        new SpeciesEnumContainer(currentPlantDistValues.SpeciesToPlant),
                        mortalityRate,
                        null
                    );

                // Contains uses RegenerationInfo equality, so an equal rule already present is not
                // added twice.
                if (!regInfos.Contains(regInfo))
                {
                    // RegenerationInfos are sorted with default put last.
                    regInfos.Insert(dominatingAdded ? regInfos.Count - 1 : dominatedPlantInsertIndex++, regInfo);
                }
            }
            // We need to reset the property to have replaced regInfo and plantInfos to take effect.
            regManager.RegenerationInfos = regInfos;
            regManager.PlantInfos = plantInfos;
        }
    }

    public class RegenerationSpecification
    {
        public double NoOfSeedTrees { get; set; }

        public int NoOfPlants { get; set; }

        public Dictionary<Guid, int> PlotId { get; set; }

        public RegenerationMethodCode RegenerationMethod { get; set; }

        public SpeciesGroupCode SpeciesToPlant { get; set; }

        public SoilPreparationTreatmentCode SoilPreparationMethod { get; set; }

        /// <summary>
        /// UseTreeLayersInPeriod0.
        /// </summary>
        public bool UseTreeLayersInPeriod0 { get; set; }

        /// <summary>
        /// Breeding settings.
        /// </summary>
        public BreedingSettings Breeding { get; set; }

        /// <summary>
        /// SeedlingAge.
        /// </summary>
        public double? YearOffset { get; set; }

        public bool UseBreeding
        {
            // False when no breeding settings are given.
            get { return Breeding != null && Breeding.UseBreeding; }
        }

        /// <summary>
        /// At what age (TreeAge, LowestNonSuppressedTreeAge or 3SmallestTreeAverageAge) will a regeneration activity send from REgenerationModel to Main model.
        /// Otherwise null is all plants can be present from beginning.
        /// </summary>
        public double? SeedingAge { get; set; }

        /// <summary>
        /// Create a RegenerationSpecification with all parameters.
        /// </summary>
        /// <param name="noOfSeedTrees">Cutting of seed trees affect the preCut treeLayer so this value is set to Set planned number seed trees that will exist after final felling</param>
        /// <param name="noOfPlants">This number is used for planting and extensive regeneration, when planting or rep = Planting this value decide the new plant layer..</param>
        /// <param name="regenerationMethod">Regeneration method Enum</param>
        /// <param name="speciesToPlant">SpeciesToPlant if needed.</param>
        /// <param name="soilPreparationMethod">enum soil analyse method</param>
        /// <param name="useTreeLayersInPeriod0">for RepoName Extensive in TreatmentSpecificationDailySchedule is true when needed</param>
        /// <param name="breeding">Breeding settings.</param>
        /// <param name="seedlingAge">SeedlingAge.</param>
        public RegenerationSpecification(double noOfSeedTrees, int noOfPlants, RegenerationMethodCode regenerationMethod, SpeciesGroupCode speciesToPlant, SoilPreparationTreatmentCode soilPreparationMethod, bool useTreeLayersInPeriod0 = false, BreedingSettings breeding = null, double? seedlingAge = null)
        {
            NoOfSeedTrees = noOfSeedTrees;

            if (((int)regenerationMethod) == 0 /*Not defined by toml*/ && NoOfSeedTrees < double.Epsilon /*Seedtrees = 0.0*/)
            {
                // If settings comes from legacy regeneration settings It needs to handle regmethod == 0 as a sign to pass it on to next level to set it in code where information of final felling and regmethod are used.
                regenerationMethod = RegenerationMethodCode.Planting;
            }
            // After the step above, a method code still 0 can only occur when seed trees were
            // given, and then no plants are set.
            NoOfPlants = ((int)regenerationMethod) == 0 /*Not defined by toml*/ ? 0 : noOfPlants;
            RegenerationMethod = regenerationMethod;
            SpeciesToPlant = speciesToPlant;
            SoilPreparationMethod = soilPreparationMethod;
            UseTreeLayersInPeriod0 = useTreeLayersInPeriod0;
            Breeding = breeding;
            SeedingAge = seedlingAge;
        }


        /// <summary>
        /// Create a RegenerationSpecification with TreatmentUnit to calculate NoOfSeedTree if extensive regeneration used for input TreatmentUnit.
        /// NoOfSeedTree is calculated from the weighted stems of the trees flagged as main species.
        /// </summary>
        /// <param name="treatmentUnit">TreatmentUnit whose PUs give the number of seed trees.</param>
        /// <param name="noOfPlants">For RepMethodName Planting this is the number of density used when a new plot and treelayers is constructed.</param>
        /// <param name="regenerationMethod">RepMethod Enum.</param>
        /// <param name="speciesToPlant">Specie to plant if required for regmethod.</param>
        /// <param name="soilPreparationMethod">The enum type telling soil preparation.</param>
        /// <param name="useTreeLayersInPeriod0">This is set to true in Extensive no seed and imported in TreatmentSpecificationDailySchedule.</param>
        /// <param name="breeding">Breeding settings.</param>
        /// <param name="seedlingAge">SeedlingAge.</param>
        public RegenerationSpecification(TreatmentUnit treatmentUnit, int noOfPlants, RegenerationMethodCode regenerationMethod, SpeciesGroupCode speciesToPlant, SoilPreparationTreatmentCode soilPreparationMethod, bool useTreeLayersInPeriod0 = false, BreedingSettings breeding = null, double? seedlingAge = null)
        {

            NoOfPlants = noOfPlants;
            RegenerationMethod = regenerationMethod;
            SpeciesToPlant = speciesToPlant;
            SoilPreparationMethod = soilPreparationMethod;
            UseTreeLayersInPeriod0 = useTreeLayersInPeriod0;
            Breeding = breeding;
            SeedingAge = seedlingAge;

            // Seed trees are counted only for an undefined or extensive method; every other method
            // gets zero.
            if (((int)RegenerationMethod) == 0 || RegenerationMethod == RegenerationMethodCode.Extensive)
            {
                //Convert a bit clumsy but this has not to be calculated every stepSize.
                double noOfSeedTrees = 0.0;

                foreach (var pu in treatmentUnit.PredictionUnits)
                {
                    double possibleSeeds = 0;
                    foreach (var tree in pu.Trees.TreesOnly)
                    {
                        // Only trees whose TreeType has the 32 bit set are counted as possible
                        // seed trees.
                        if ((((int)tree.TreeType) & 32) > 0)
                        {
                            possibleSeeds += tree.Stems;
                        }
                    }
                    // Stems are scaled by the prediction unit's weight and expansion factor and
                    // summed over all units.
                    noOfSeedTrees += possibleSeeds * pu.Weight * pu.TreeExpansionFactor;
                }
                NoOfSeedTrees = noOfSeedTrees;
            }
            else
            {
                NoOfSeedTrees = 0;
            }
        }
    }
}
