/*
 * Holds the regional treatment-model settings for regeneration: planting density coefficients,
 * species choice tables, regeneration method and soil scarification allocations, and an optional
 * per-domain cap on contorta area. Each property setter replaces the stored value only when a
 * different object or value is assigned, and reports the old and new values through
 * NotifyPropertyChanged. Clone builds on the base clone and then gives the copy its own instances
 * of the five nested settings objects. Two internal helpers serve other domain-layer code: one
 * turns site index into a plant count per hectare, and the other classifies climate from altitude
 * and latitude.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Design;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// Parameters for treatment model
    /// </summary>
    [ControlTable(Category = ControlCategoryType.ControlCategory)]
    [Description("Treatment Model")]
    [TypeConverter(typeof(PropertySorter))]
    public class RegVisTreatmentModelControlTable : TreatmentModelControlTable
    {
        #region Private variables

        private SpeciesToPlantPettersson _speciesToPlantPettersson;
        private RegenerationSchema _regenerationSchema;
        private SpeciesToPlantYoungForest _speciesToPlantYoungForest;
        private SoilPreparationMethod _soilScarification;
        private NumberOfPlantsYoungForestConfiguration _numberOfPlantsYoungForest;
        /// <summary>
        /// When false, GetPropertyNamesToHide adds ContortaAreaLimit to the names to hide.
        /// </summary>
        private bool _limitContortaAreaPerDomain;
        /// <summary>
        /// Area cap in hectares; the constructor sets it to 1000, which matches its DefaultValue
        /// attribute.
        /// </summary>
        private double _contortaAreaLimit;

        #endregion

        #region Constructors

        /// <summary>
        /// Gives every nested settings object a fresh default instance, so none of the object-typed
        /// properties starts out null.
        /// </summary>
        public RegVisTreatmentModelControlTable()
        {
            _speciesToPlantPettersson = new SpeciesToPlantPettersson();
            _regenerationSchema = new RegenerationSchema();
            _speciesToPlantYoungForest = new SpeciesToPlantYoungForest();
            _soilScarification = new SoilPreparationMethod();
            _numberOfPlantsYoungForest = new NumberOfPlantsYoungForestConfiguration(82, 650, 65, 425);
            _contortaAreaLimit = 1000d;
        }

        #endregion

        #region Properties

        #region CATEGORY 2: Regeneration

        /// <summary>
        /// Number pine/spruce to plant in one hectare
        /// depending on site index
        /// Number of plants = A x site index (m) + B
        /// </summary>
        [DisplayName("Planting Density")]
        [Description("Plant density as a function of site index. Number of plants = A x site index (m) + B")]
        [Category("02. Regeneration")]
        [PropertyOrder(15)]
        [ObjectDefaultValues(typeof(NumberOfPlantsYoungForestConfiguration), 82, 650, 65, 425)]
        public NumberOfPlantsYoungForestConfiguration NumberOfPlantsYoungForest
        {
            get { return _numberOfPlantsYoungForest; }
            set
            {
                // For these class-typed properties, != compares references unless the type
                // overloads it, so assigning a distinct instance with equal contents still counts
                // as a change and raises a notification.
                if (value != _numberOfPlantsYoungForest)
                {
                    var old = _numberOfPlantsYoungForest;
                    _numberOfPlantsYoungForest = value;
                    NotifyPropertyChanged(old, value, "NumberOfPlantsYoungForest");
                }
            }
        }

        [DisplayName("Regeneration Species (Petterson model)")]
        [Description("Percentage of different species to be planted depending on dominant species before plantation. Used when regeneration is done with the Pettersson/Eriksson plant simulator")]
        [Category("X. Regeneration - Eriksson/Pettersson")]
        public SpeciesToPlantPettersson SpeciesToPlantPettersson
        {
            get { return _speciesToPlantPettersson; }
            set
            {
                if (value != _speciesToPlantPettersson)
                {
                    var old = _speciesToPlantPettersson;
                    _speciesToPlantPettersson = value;
                    NotifyPropertyChanged(old, value, "SpeciesToPlantPettersson");
                }
            }
        }

        /// <summary>
        /// Selection/allocation of regeneration methods.
        /// </summary>
        [DisplayName("Regeneration Method")]
        [Description("Selection/allocation of regeneration methods")]
        [Category("02. Regeneration")]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        [PropertyOrder(16)]
        [ObjectDefaultValues(typeof(RegenerationSchema))]
        public RegenerationSchema RegenerationSchema
        {
            get { return _regenerationSchema; }
            set
            {
                if (value != _regenerationSchema)
                {
                    var old = _regenerationSchema;
                    _regenerationSchema = value;
                    NotifyPropertyChanged(old, value, "RegenerationSchema");
                }
            }
        }


        /// <summary>
        /// Probabilities for different species to be planted depending on site conditions.
        /// </summary>
        [DisplayName("Regeneration Species")]
        [Description("Probabilities for different species to be planted depending on site conditions")]
        [Category("02. Regeneration")]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        [PropertyOrder(17)]
        [ObjectDefaultValues(typeof(SpeciesToPlantYoungForest))]
        public SpeciesToPlantYoungForest SpeciesToPlantYoungForest
        {
            get { return _speciesToPlantYoungForest; }
            set
            {
                if (value != _speciesToPlantYoungForest)
                {
                    var old = _speciesToPlantYoungForest;
                    _speciesToPlantYoungForest = value;
                    NotifyPropertyChanged(old, value, "SpeciesToPlantYoungForest");
                }
            }
        }

        /// <summary>
        /// Selection/allocation of soil scarification methods
        /// </summary>
        [DisplayName("Soil Scarification Method")]
        [Description("Selection/allocation of soil scarification methods")]
        [Category("02. Regeneration")]
        [PropertyOrder(18)]
        [TypeConverter(typeof(OpenDialogTypeConverter))]
        [ObjectDefaultValues(typeof(SoilPreparationMethod))]
        public SoilPreparationMethod SoilScarification
        {
            get { return _soilScarification; }
            set
            {
                if (value != _soilScarification)
                {
                    var old = _soilScarification;
                    _soilScarification = value;
                    NotifyPropertyChanged(old, value, "SoilScarification");
                }
            }
        }

        /// <summary>
        /// Enable a limit of how large area (ha) that can be regenerated with contorta per domain
        /// </summary>
        [DisplayName("Enable contorta area limit")]
        [Description("If enabled, the contorta regeneration area is restricted to a maximum number of hectares per domain.")]
        [Category("02. Regeneration")]
        [DefaultValue(false)]
        [PropertyOrder(19)]
        public bool LimitContortaAreaPerDomain
        {
            get { return _limitContortaAreaPerDomain; }
            set
            {
                if (value != _limitContortaAreaPerDomain)
                {
                    var old = _limitContortaAreaPerDomain;
                    _limitContortaAreaPerDomain = value;
                    NotifyPropertyChanged(old, value, "LimitContortaAreaPerDomain");
                }
            }
        }

        /// <summary>
        /// How large area (ha) that can be regenerated with contorta
        /// </summary>
        [DisplayName("Maximum contorta area")]
        [Description("The maximum allowed area, in hectares, of contorta regeneration within a domain.")]
        [Category("02. Regeneration")]
        [Unit("ha")]
        [DefaultValue(1000d)]
        [TypeConverter(typeof(UnitTypeConverter))]
        [PropertyOrder(20)]
        public double ContortaAreaLimit
        {
            get { return _contortaAreaLimit; }
            set
            {
                // Changes of 0.001 ha or less are ignored before validation runs, so assigning a
                // value within that band of the current limit neither throws nor notifies; for
                // example, with the limit at 1000, setting 1000.0005 leaves it unchanged.
                if (Math.Abs(value - _contortaAreaLimit) > 0.001)
                {
                    // Zero and negative limits are rejected; with the current value at 1000,
                    // assigning 0 differs by more than 0.001, reaches this check and throws.
                    if (value <= 0)
                    {
                        throw new ArgumentException("The area limit must be greater than zero.");
                    }
                    var old = _contortaAreaLimit;
                    _contortaAreaLimit = value;
                    NotifyPropertyChanged(old, value, "ContortaAreaLimit");
                }
            }
        }


        #endregion

        #endregion

        #region Public methods

        public override TreatmentModelControlTable Clone()
        {
            // The cast requires base.Clone to return an instance of this class; otherwise it
            // throws InvalidCastException.
            RegVisTreatmentModelControlTable clone = (RegVisTreatmentModelControlTable)base.Clone();
            // Each nested settings object is replaced by its own Clone, so editing the copy's
            // coefficients, schemas or methods does not change the original's objects.
            clone._numberOfPlantsYoungForest = _numberOfPlantsYoungForest.Clone();
            clone._speciesToPlantPettersson = _speciesToPlantPettersson.Clone();
            clone._regenerationSchema = _regenerationSchema.Clone();
            clone._speciesToPlantYoungForest = _speciesToPlantYoungForest.Clone();
            clone._soilScarification = _soilScarification.Clone();
            return clone;
        }

        #region private methods helping other classes in DomainLayer

        /// <summary>
        /// Returns plants per hectare as A × site index + B, rounded to a whole number. Only Pine
        /// uses the pine coefficients and SiteIndexPine; spruce, any other species and null all
        /// fall through to the spruce formula with SiteIndexSpruce. The site indices are read from
        /// treatmentUnit.After, so that state must be set.
        /// </summary>
        internal int GetNumberOfPlants(TreatmentUnit treatmentUnit, SpeciesGroupCode? speciesToPlant)
        {
            if (speciesToPlant == SpeciesGroupCode.Pine)
            {
                // Math.Round with zero digits rounds midpoints to the nearest even number; for
                // example, A = 20, site index 22.4 and B = 100 give 448 + 100 = 548, a raw 548.5
                // would also give 548, and 549.5 would give 550.
                return Convert.ToInt32(Math.Round(NumberOfPlantsYoungForest.PineA * treatmentUnit.After.SiteIndexPine + NumberOfPlantsYoungForest.PineB, 0));
            }
            return Convert.ToInt32(Math.Round(NumberOfPlantsYoungForest.SpruceA * treatmentUnit.After.SiteIndexSpruce + NumberOfPlantsYoungForest.SpruceB, 0));
        }

        /// <summary>
        /// Combines altitude and 50 × latitude into one score: below 3500 is Good, 3675 and above
        /// is Extreme, and the band in between is Bad.
        /// </summary>
        internal static ClimateSituationCode GetClimate(PredictionUnit pUnit)
        {
            double altitude = pUnit.SiteData.Altitude;
            double latitude = pUnit.SiteData.Latitude;

            // Example: altitude 300 and latitude 64 give 300 + 3200 = 3500, which is neither below
            // 3500 nor at least 3675, so the result is Bad; altitude 200 and latitude 60 give
            // 3200, which is Good.
            var value = altitude + latitude * 50;

            if (value < 3500)
            {
                return ClimateSituationCode.Good;
            }

            if (value >= 3675)
            {
                return ClimateSituationCode.Extreme;
            }

            return ClimateSituationCode.Bad;
        }

        /// <summary>
        /// Extends the base list of hidden property names; ContortaAreaLimit is added only while
        /// the contorta limit is switched off.
        /// </summary>
        protected override IList<string> GetPropertyNamesToHide()
        {
            var hide = base.GetPropertyNamesToHide().ToList();
            if (!_limitContortaAreaPerDomain)
            {
                hide.Add("ContortaAreaLimit");
            }
            // Returns an array, which satisfies IList<string> but is fixed-size, so callers cannot
            // add to or remove from the returned list.
            return hide.ToArray();
        }

        #endregion

        #endregion
    }
}
