/*
 * Keeps a table of planting entries keyed by site index class, where each key is the start value
 * plus the class position times the class span. The constructors fill the table from a given
 * layout and default plant counts, or from a built-in table chosen by species when any layout
 * value is negative. The Values setter works the other way and derives start, span and class count
 * from a replacement table. GetClosestSiteIndex rounds a measured site index to a key, which
 * GetNumberOfPlants can then look up. PlantDistributionValues holds one entry and builds a
 * RegenerationSpecification from it.
 */
using Teldevex.Heureka.BaseLayer.Collections;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    public class PlantDistribution : ICloneable
    {
        #region private fields
        private SpeciesGroupCode _species;
        /// <summary>
        /// Default plant counts by class position, so element i goes to key _startValue + i *
        /// _classSpan; extra elements beyond the class count are ignored.
        /// </summary>
        private int[] _defaultValues;
        private DictionarySerializable<int, PlantDistributionValues> _values = null;
        /// <summary>
        /// A value of -1 here, in _classSpan or in _startValue makes initValues use the built-in
        /// table instead of the given layout.
        /// </summary>
        private int _noOfClasses = -1;
        /// <summary>
        /// Both built-in tables step by 4, which is why initValues resets this to 4 on that path.
        /// </summary>
        private int _classSpan = 4;
        private int _startValue = -1;
        #endregion

        public PlantDistribution()
        {
        }

        /// <summary>
        /// Passing -1 for the layout always selects the built-in table, and those entries set their
        /// own species, method and soil preparation, so the last three arguments are not used.
        /// </summary>
        public PlantDistribution(SpeciesGroupCode species, SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenenerationMethod, SoilPreparationTreatmentCode soilPreparationCode)
            :this(species, -1, -1, -1, null, speciesToPlant, regenenerationMethod, soilPreparationCode)
        {
        }



        /// <summary>
        /// Throws HeurekaModelErrorException when the layout is valid but fewer default counts than
        /// classes are given.
        /// </summary>
        public PlantDistribution(SpeciesGroupCode species, int noOfClasses, int classSpan, int startValue, int[] noOfPlantsDefault, SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationCode, SoilPreparationTreatmentCode soilPreparationTreatmentCode)
        {
            _species = species;
            _noOfClasses = noOfClasses;
            _classSpan = classSpan;
            _startValue = startValue;
            _defaultValues = noOfPlantsDefault;
            initValues(speciesToPlant, regenerationCode, soilPreparationTreatmentCode);
        }

        public SpeciesGroupCode DominatingSpecies
        {
            get { return _species; }
            set { _species = value; }
        }

        /// <summary>
        /// Replacing the table also resets the layout from it, so keys are expected to be evenly
        /// spaced; a null table throws when its keys are read.
        /// </summary>
        public DictionarySerializable<int, PlantDistributionValues> Values
        {
            get { return _values; }
            set
            {
                _values = value;
                bool assignClassSpan = false;
                // The first key in enumeration order becomes the start value and the second minus
                // the first becomes the span. For example, keys 12, 16, 20 give start 12, span 4
                // and 3 classes. A single key leaves the span unchanged, and an empty table leaves
                // both start and span as they were.
                foreach (int key in _values.Keys)
                {
                    if (assignClassSpan)
                    {
                        _classSpan = key - _startValue;
                        break;
                    }
                    else
                    {
                        _startValue = key;
                        assignClassSpan = true;
                    }
                }
                _noOfClasses = _values.Count;
            }
        }

        /// <summary>
        /// Returns -1 for an empty table; otherwise siteIndex must be an existing key, such as a
        /// result of GetClosestSiteIndex, because it is passed to the indexer unchecked.
        /// </summary>
        public int GetNumberOfPlants(int siteIndex)
        {
            if (_values.Count <= 0)
            {
                return -1;
            }
            return _values[siteIndex].NumberOfTreesToPlant;
        }

        #region private methods

        /// <summary>
        /// Initializes plant distribution by site index
        /// </summary>
        /// <param name="speciesToPlant"></param>
        /// <param name="regenerationMethod"></param>
        /// <param name="soilPreparationTreatmentCode"></param>
        private void initValues(SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod, SoilPreparationTreatmentCode soilPreparationTreatmentCode)
        {
            _values = new DictionarySerializable<int, PlantDistributionValues>();
            // On this path _noOfClasses is not updated, but GetClosestSiteIndex uses the table's
            // count and so still sees the built-in classes.
            if (this._noOfClasses < 0 || this._classSpan < 0 || this._startValue < 0)
            {
                this._classSpan = 4;//set default value to 4
                this.initDefaultValues();
                return;
            }
            // With no default counts, every class gets 0 plants; a class count of 0 leaves the
            // table empty.
            if (this._defaultValues == null || this._defaultValues.Length == 0)
            {
                //set no of plants = 0 for all trees
                for (int i = 0; i < _noOfClasses; i++)
                {
                    this.assignDistributionToDictionary(i, speciesToPlant, regenerationMethod, soilPreparationTreatmentCode, 0);
                }
                return;
            }
            // At least as many default counts as classes are needed; otherwise the method falls
            // through to the exception below.
            if (this._defaultValues.Length >= _noOfClasses)
            {
                for (int i = 0; i < _noOfClasses; i++)
                {
                    this.assignDistributionToDictionary(i, speciesToPlant, regenerationMethod, soilPreparationTreatmentCode, this._defaultValues[i]);
                }
                return;
            }
            throw new HeurekaModelErrorException("Input error! Could not initialize plant distribution for species: " + _species.ToString());
        }

        private void assignDistributionToDictionary(int classIndex, SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod, SoilPreparationTreatmentCode soilPreparationTreatmentCode, int value)
        {
            // For example, start 12, span 4 and class 2 give key 20.
            int valueKey = (_startValue + (classIndex * _classSpan));
            PlantDistributionValues values = new PlantDistributionValues(speciesToPlant, regenerationMethod, soilPreparationTreatmentCode, value);
            _values.Add(valueKey, values);
        }

        /// <summary>
        /// Initializes default plant distribution
        /// </summary>
        private void initDefaultValues()
        {
            // Pine, SouthernBroadleaf, Contorta and Larch share a five-class table at keys 12 to
            // 28. Spruce and every other species get a six-class table at keys 16 to 36. The
            // entries name Pine or Spruce as the species to plant, whatever the dominating species
            // is.
            switch (_species)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.SouthernBroadleaf:
                case SpeciesGroupCode.Contorta:
                case SpeciesGroupCode.Larch:
                    _startValue = 12;
                    _values.Add(12, new PlantDistributionValues(SpeciesGroupCode.Pine, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 1700));
                    _values.Add(16, new PlantDistributionValues(SpeciesGroupCode.Pine, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 1900));
                    _values.Add(20, new PlantDistributionValues(SpeciesGroupCode.Pine, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 2300));
                    _values.Add(24, new PlantDistributionValues(SpeciesGroupCode.Pine, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 2600));
                    _values.Add(28, new PlantDistributionValues(SpeciesGroupCode.Pine, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 3000));
                    break;
                case SpeciesGroupCode.Spruce:
                default:
                    _startValue = 16;
                    _values.Add(16, new PlantDistributionValues(SpeciesGroupCode.Spruce, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 1500));
                    _values.Add(20, new PlantDistributionValues(SpeciesGroupCode.Spruce, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 1700));
                    _values.Add(24, new PlantDistributionValues(SpeciesGroupCode.Spruce, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 2000));
                    _values.Add(28, new PlantDistributionValues(SpeciesGroupCode.Spruce, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 2300));
                    _values.Add(32, new PlantDistributionValues(SpeciesGroupCode.Spruce, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 2500));
                    _values.Add(36, new PlantDistributionValues(SpeciesGroupCode.Spruce, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification, 2800));
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Always produces the built-in table for the species, since the four-argument constructor
        /// passes a negative layout.
        /// </summary>
        internal static PlantDistribution GetDefaultDistribution(SpeciesGroupCode speciesGroupCode)
        {
            return new PlantDistribution(speciesGroupCode, SpeciesGroupCode.Unknown, RegenerationMethodCode.Planting, SoilPreparationTreatmentCode.SoilScarification);
        }

        public int GetClosestSiteIndex(double siteIndex)
        {
            // Adding 0.5 before the int cast rounds a non-negative quotient to the nearest class,
            // and the index is then passed through HMath.MinMax with 0 and Count - 1. For example,
            // start 12, span 4 and site index 21.9 give 9.9 / 4 + 0.5 = 2.975, so class 2 and
            // result 20. For a negative quotient, the cast truncates toward zero instead.
            int range = HMath.MinMax(0, (int)(((siteIndex - _startValue) / _classSpan) + 0.5), _values.Count - 1);
            int result = _startValue + (_classSpan * range);
            return result;
        }

        #region ICloneable Members

        public PlantDistribution Clone()
        {
            // MemberwiseClone copies the layout fields but shares the _defaultValues array. The
            // table is then rebuilt from cloned entries, so edits to the clone's entries do not
            // reach the original.
            PlantDistribution p = (PlantDistribution)this.MemberwiseClone();
            p._values = new DictionarySerializable<int, PlantDistributionValues>();
            foreach (KeyValuePair<int, PlantDistributionValues> kvp in _values)
            {
                p._values.Add(kvp.Key, kvp.Value.Clone());
            }
            return p;
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }


    /// <summary>
    /// One class entry: the species to plant, the regeneration method, the soil preparation and the
    /// number of trees to plant.
    /// </summary>
    public class PlantDistributionValues : ICloneable
    {
        #region private members
        private SpeciesGroupCode _speciesToPlant;
        private RegenerationMethodCode _regenerationCode;
        private SoilPreparationTreatmentCode _soilPreparationCode;
        private int _noTreesToPlant;
        #endregion

        public PlantDistributionValues()
        {
        }

        public PlantDistributionValues(SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationCode, SoilPreparationTreatmentCode soilPreparationMethodCode, int noTreesToPlant)
        {
            _speciesToPlant = speciesToPlant;
            _regenerationCode = regenerationCode;
            _soilPreparationCode = soilPreparationMethodCode;
            _noTreesToPlant = noTreesToPlant;
        }

        public SpeciesGroupCode SpeciesToPlant
        {
            get { return _speciesToPlant; }
            set { _speciesToPlant = value; }
        }

        public RegenerationMethodCode RegenerationMethod
        {
            get { return _regenerationCode; }
            set { _regenerationCode = value; }
        }

        public SoilPreparationTreatmentCode SoilPreparationTreatment
        {
            get { return _soilPreparationCode; }
            set { _soilPreparationCode = value; }
        }

        public int NumberOfTreesToPlant
        {
            get { return _noTreesToPlant; }
            set { _noTreesToPlant = value; }
        }

        /// <summary>
        /// In period 0 the specification takes its seed tree count from the control table; in later
        /// periods it is built from the treatment unit instead.
        /// </summary>
        public RegenerationSpecification GetRegenerationSpecification(TreatmentUnit treatmentUnit, TreatmentModelControlTable controlTable)
        {
            if (treatmentUnit.CurrentPeriod == 0)
            {
                // The switch to Extensive is written back to the field, so it stays for later
                // calls and for clones made afterwards.
                if (_regenerationCode == RegenerationMethodCode.None && controlTable.NumberOfSeedTrees == 0)
                {
                    _regenerationCode = RegenerationMethodCode.Extensive;
                }
                return new RegenerationSpecification(
                    controlTable.NumberOfSeedTrees, 
                    _noTreesToPlant, 
                    _regenerationCode, 
                    _speciesToPlant, 
                    _soilPreparationCode,
                    false,
                    null,
                    null);
            }
            return new RegenerationSpecification(
                treatmentUnit, 
                _noTreesToPlant, 
                _regenerationCode, 
                _speciesToPlant, 
                _soilPreparationCode,
                false,
                null,
                null);
        }

        #region ICloneable Members

        /// <summary>
        /// Every field is copied directly by MemberwiseClone, and no other object is shared.
        /// </summary>
        public PlantDistributionValues Clone()
        {
            return (PlantDistributionValues)this.MemberwiseClone();
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
