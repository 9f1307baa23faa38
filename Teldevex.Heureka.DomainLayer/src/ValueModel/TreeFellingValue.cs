/*
 * Splits a felled tree's bucked volume per quality class into timber, pulpwood, cull and fuelwood,
 * and prices each product for a value per hectare. The pricing constructor first moves shares of
 * each log class to pulpwood, cull and fuelwood using the price list's percentages. It then prices
 * the products in one of two ways. With user net prices from the active project's cost controls,
 * every class is priced from those. Otherwise it uses price-list prices plus any per-volume cost
 * corrections. The other constructors build an empty value or blend two existing values field by
 * field with one weight.
 */
using MathNet.Numerics;

using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
    /// <summary>
    /// Value of a tree depending on felling age
    /// </summary>
    public class TreeFellingValue
    {
        #region members

        /// <summary>
        /// Gets the volume per quality. The key is the quality number.
        /// </summary>
        /// <value>
        /// The volume per quality.
        /// </value>
        public double[] VolumePerQuality { get; }

        #endregion members

        #region properties

        /// <summary>
        /// Felling value per hectare
        /// SEK/Ha.
        /// </summary>
        public double Value { get; internal set; }

        /// <summary>
        /// Gets quality value for timbers
        /// </summary>
        public double ValueTimber { get; internal set; }

        /// <summary>
        /// Gets quality value for pulps
        /// </summary>
        public double ValuePulp { get; internal set; }

        /// <summary>
        /// Gets quality value for waste
        /// </summary>
        public double ValueWaste { get; internal set; }

        /// <summary>
        /// Gets quality value for fuel wood
        /// </summary>
        public double ValueFuelWood { get; internal set; }

        /// <summary>
        /// Gets the proportion of the stem above the last possible toplog cut
        /// </summary>
        public double TopProportion { get; internal set; }

        /// <summary>
        /// Gets the relative length of the last cut
        /// </summary>
        public double RelativeLengthLastCut { get; internal set; }

        #endregion properties

        #region constructor

        /// <summary>
        /// Constructor for EmptyTreeFellingValue
        /// </summary>
        internal TreeFellingValue()
        {
            // An empty value has zero volume in every class and zero product values; the whole
            // stem counts as top.
            VolumePerQuality = new double[CrossCutter.QualityTypeCount];
            TopProportion = 1;
        }

        /// <summary>
        /// Constructor for TreeFellingValue from BuckingResult using Pricelist
        /// </summary>
        internal TreeFellingValue(double value, double[] volumePerQuality, BuckingResult buckingResult, Pricelist pricelist, SpeciesGroupCode species)
        {
            // Stays null unless an active project's cost control table asks for net prices, and
            // that choice decides which pricing path runs at the end.
            UserNetPricesSettingsManager userNetPrices = null;

            ControlCategory costControls = null;
            CostControlTable costControlTable = null;

            // Without a loaded project service or an active project, both cost objects stay null,
            // so pricing uses only the price list with no corrections.
            if (ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>())
            {
                IProject project = Service<IProjectService>.Get()?.ActiveProject;
                if (project != null)
                {
                    costControls = ControlCategory.GetDefault(project, BaseLayer.ConfigurationHandling.ControlCategoryType.ControlCategory);
                    // The table is kept even when net prices are off, because its volume price
                    // corrections are still added on the price-list path.
                    costControlTable = costControls?.GetControlTable<CostControlTable>();
                    var costControlsUsesNetPrices = costControlTable?.UseNetPrices == true; // to satisfy code analysis despite nullable control tables to be properly supported from C# 11
                    if (costControlsUsesNetPrices) userNetPrices = costControlTable?.UserNetPricesSettings;
                }
            }
            // Value is stored as passed in and is not recomputed from the four product values set
            // below.
            Value = value;

            // The caller's array is stored without copying, so the reallocation below changes the
            // caller's volumes as well.
            VolumePerQuality = volumePerQuality;
            TopProportion = buckingResult.TopProportion;
            RelativeLengthLastCut = buckingResult.RelativeLengthLastCut;
            ValueTimber = 0;

            // The loop goes in enum order, so the timber classes add their pulpwood share to the
            // Pulp slot before the Pulp iteration reads it. The moved pulpwood is therefore split
            // again by the pulpwood cull and fuelwood shares.
            for (int i = (int)QualityType.ButtLog; i <= (int)QualityType.Pulp; ++i)
            {
                double volume = volumePerQuality[i];
                double splinterProportion = 0;
                double logCullProportion = 0;
                double fuelWoodProportion = 0;

                if (i <= (int)QualityType.TopLog && volume > 0)
                {
                    TimberPricelist.LogParts part = CrossCutter.qualityLogPart[i];

                    // Percentages become fractions, and a species missing from the timber price
                    // list moves nothing out of the log class.
                    double pulpProp = pricelist.Timber.ContainsKey(species) ? pricelist.Timber[species].GetTimberWeight(part).PulpwoodPercentage * 0.01 : 0.0;
                    splinterProportion = pricelist.Timber.ContainsKey(species) ? pricelist.Timber[species].GetTimberWeight(part).LogCullPercentage * 0.01 : 0.0;
                    fuelWoodProportion = pricelist.Timber.ContainsKey(species) ? pricelist.Timber[species].GetTimberWeight(part).FuelWoodPercentage * 0.01 : 0.0;
                    // The clamps give the shares a priority order: pulpwood first, then fuelwood,
                    // then cull. Their total never goes above 1. For example, pulp 0.7 and fuel
                    // 0.5 become fuel 0.3. A cull share of 0.2 then drops to 0.
                    if (pulpProp + fuelWoodProportion > 1)
                        fuelWoodProportion = 1 - pulpProp;
                    if (pulpProp + fuelWoodProportion + splinterProportion > 1)
                        splinterProportion = 1 - pulpProp - fuelWoodProportion;

                    // Example: a 10 m³ butt log with shares of 20% pulp, 5% cull and 10% fuel
                    // loses 3.5 m³. It keeps 6.5 m³ of timber, and the Pulp, LogCull and Fuelwood
                    // slots gain 2, 0.5 and 1 m³.
                    double subtractingVolume = (pulpProp + splinterProportion + fuelWoodProportion) * volume;
                    VolumePerQuality[i] -= subtractingVolume;

                    // Timber is priced by the bucking result's price for each class, and only on
                    // the volume left after the shares are removed.
                    ValueTimber += VolumePerQuality[i] * buckingResult.TimberPrice[i];

                    if (pulpProp > 0)
                        VolumePerQuality[(int)QualityType.Pulp] += pulpProp * volume;
                }
                else if (i == (int)QualityType.Pulp && volume > 0)
                {
                    // Pulpwood uses species-level shares from the price list, and fuelwood keeps
                    // priority over cull when the two add up to more than 1.
                    splinterProportion = pricelist.GetPulpWoodWasteProportion(species);
                    fuelWoodProportion = pricelist.GetPulpwoodFuelwoodProportion(species);

                    if (splinterProportion + fuelWoodProportion > 1)
                        splinterProportion = 1 - fuelWoodProportion;

                    VolumePerQuality[i] -= (splinterProportion + fuelWoodProportion) * volume;
                }

                // This runs on every iteration, but it changes nothing when neither branch
                // matched, because both proportions are then still zero.
                VolumePerQuality[(int)QualityType.LogCull] += splinterProportion * volume;
                VolumePerQuality[(int)QualityType.Fuelwood] += fuelWoodProportion * volume;
            }

            // The net-price path replaces the timber value built above and skips the cost
            // corrections.
            if (userNetPrices != null)
            {
                calculateValueFromNetPrices(userNetPrices, species);
                return;
            }

            // Pulpwood has a price per species, while cull and fuelwood use flat prices from the
            // price list.
            ValuePulp = VolumePerQuality[(int)QualityType.Pulp] * pricelist.Pulp.GetPulpwoodPrice(species);
            ValueWaste = VolumePerQuality[(int)QualityType.LogCull] * pricelist.LogCullPrice;
            ValueFuelWood = VolumePerQuality[(int)QualityType.Fuelwood] * pricelist.FuelWoodPrice;

            if (costControlTable != null)
            {
                addPriceCorrectionsToValue(costControlTable);
            }
        }

        /// <summary>
        /// Prices each class's reallocated volume at the user's net price for its product and
        /// species, summing into the four product values from zero.
        /// </summary>
        private void calculateValueFromNetPrices(UserNetPricesSettingsManager userNetPrices, SpeciesGroupCode species)
        {
            // Every QualityType value except None needs an entry here, or the dictionary indexer
            // throws.
            Dictionary<QualityType, ProductType> qualityTypeToProductTypeMapping = new Dictionary<QualityType, ProductType>()
            {
                {QualityType.ButtLog, ProductType.Timber },
                {QualityType.MiddleLog, ProductType.Timber },
                {QualityType.TopLog, ProductType.Timber },
                {QualityType.Pulp, ProductType.Pulp },
                {QualityType.Fuelwood, ProductType.Fuelwood },
                {QualityType.LogCull, ProductType.Cull },
            };

            ValueTimber = 0;
            ValuePulp = 0;
            ValueFuelWood = 0;
            ValueWaste = 0;

            foreach (QualityType qualityType in Enum.GetValues(typeof(QualityType)))
            {
                if (qualityType == QualityType.None)
                    continue;

                ProductType productType = qualityTypeToProductTypeMapping[qualityType];
                double netPrice = userNetPrices.UserNetPricesSettings.GetValueOrDefault(productType, species);
                double volume = VolumePerQuality[(int)qualityType];

                double value = netPrice * volume;

                switch (productType)
                {
                    case ProductType.Timber:
                        ValueTimber += value;
                        break;
                    case ProductType.Pulp:
                        ValuePulp += value;
                        break;
                    case ProductType.Fuelwood:
                        ValueFuelWood += value;
                        break;
                    case ProductType.Cull:
                        ValueWaste += value;
                        break;
                }
            }
        }

        private void addPriceCorrectionsToValue(CostControlTable costControlTable)
        {
            // All three log classes share the timber correction, so their volumes are summed and
            // multiplied once.
            IEnumerable<int> timberTypes = new QualityType[] { QualityType.ButtLog, QualityType.MiddleLog, QualityType.TopLog }.Cast<int>();

            // The corrections are per-volume amounts added to the price-list values. For example,
            // 6.5 m³ of timber with a correction of -20 lowers ValueTimber by 130.
            ValueTimber +=
                 timberTypes.Select(i => VolumePerQuality[i]).Sum()
                 * costControlTable.VolumePriceCorrection.GetValueOrDefault(ProductType.Timber);
            ValuePulp += VolumePerQuality[(int)QualityType.Pulp] * costControlTable.VolumePriceCorrection.GetValueOrDefault(ProductType.Pulp);
            ValueWaste += VolumePerQuality[(int)QualityType.LogCull] * costControlTable.VolumePriceCorrection.GetValueOrDefault(ProductType.Cull);
            ValueFuelWood += VolumePerQuality[(int)QualityType.Fuelwood] * costControlTable.VolumePriceCorrection.GetValueOrDefault(ProductType.Fuelwood);
        }
        #endregion constructor
        /// <summary>
        /// Constructor for TreeFellingValue as a mixture of two scheduled treatments.
        /// All value fields are interpolated between the treatments, separately
        /// </summary>
        public TreeFellingValue(TreeFellingValue value1, TreeFellingValue value2, double year, double nbYearsValue2)
            : this(value1, value2, Math.Min(year, nbYearsValue2) / nbYearsValue2)
        { }

        /// <summary>
        /// Constructor for TreeFellingValue as a mixture of two scheduled treatments.
        /// All value fields are interpolated between the treatments, seperately 
        /// </summary>
        public TreeFellingValue(TreeFellingValue value1, TreeFellingValue value2, double xDiff)
        {
            // Every field uses the same weight, xDiff, so the blend keeps the two treatments'
            // proportions consistent across all fields. The year-based constructor caps xDiff at
            // 1: year 3 of 10 gives 0.3, and year 15 gives 1.
            Value = HMath.InterpolateLinear(value1.Value, value2.Value, xDiff, true);
            // The blend gets a fresh array, so it never shares volumes with either input. Slots
            // outside ButtLog through Fuelwood stay zero.
            VolumePerQuality = new double[CrossCutter.QualityTypeCount];
            for (int i = (int)QualityType.ButtLog; i <= (int)QualityType.Fuelwood; i++)
                VolumePerQuality[i] = HMath.InterpolateLinear(value1.VolumePerQuality[i], value2.VolumePerQuality[i], xDiff, true);
            TopProportion = HMath.InterpolateLinear(value1.TopProportion, value2.TopProportion, xDiff, true);
            ValueTimber = HMath.InterpolateLinear(value1.ValueTimber, value2.ValueTimber, xDiff, true);
            ValuePulp = HMath.InterpolateLinear(value1.ValuePulp, value2.ValuePulp, xDiff, true);
            ValueWaste = HMath.InterpolateLinear(value1.ValueWaste, value2.ValueWaste, xDiff, true);
            ValueFuelWood = HMath.InterpolateLinear(value1.ValueFuelWood, value2.ValueFuelWood, xDiff, true);
            RelativeLengthLastCut = HMath.InterpolateLinear(value1.RelativeLengthLastCut, value2.RelativeLengthLastCut, xDiff, true);
        }
    }
}
