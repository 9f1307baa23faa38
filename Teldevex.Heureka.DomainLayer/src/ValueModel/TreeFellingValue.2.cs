using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ValueModel
{
	/// <summary>
	/// This class holds volumes and volume proportions per assortment for one tree.
	/// </summary>
	public class TreeFellingValue
	{
	    #region properties
	    /// <summary>
	    /// Value of tree.
	    /// </summary>
	    public double Value { get; internal set; }

	    /// <summary>
	    /// Timber part in value of tree.
	    /// </summary>
	    public double ValueTimber { get; internal set; }

	    /// <summary>
	    /// Pulpwood part in value of tree.
	    /// </summary>
	    public double ValuePulp { get; internal set; }

	    /// <summary>
	    /// Waste part in value of tree.
	    /// </summary>
	    public double ValueWaste { get; internal set; }

	    /// <summary>
	    /// Fuelwood part in value of tree.
	    /// </summary>
	    public double ValueFuelWood { get; internal set; }

	    /// <summary>
	    /// Indicates how much of the tree above 7 cm that goes to Top.
	    /// Value = 0, the whole part of tree above 7 cm is Top.
	    /// Value = 1, none of the part above 7 cm goes to Top.
	    /// </summary>
	    public double TopProportion { get; internal set; }

	    /// <summary>
	    /// Indicates how big the relative length, compared to the target length, is for the last log cut.
	    /// </summary>
	    public double RelativeLengthLastCut { get; internal set; }
	    #endregion

        /// <summary>
        /// Volume per quality
        /// </summary>
        public double[] VolumePerQuality { get; }

		internal TreeFellingValue()
		{
			// TopProportion 1 means that none of the part above 7 cm goes to Top. All volumes
			// start at zero.
			VolumePerQuality = new double[CrossCutter.QualityTypeCount];
            TopProportion = 1;
		}

        /// <summary>
        /// Do not use.
        /// </summary>
        internal TreeFellingValue(double value, double[] volumePerQuality, BuckingResult buckingResult, Pricelist pricelist, SpeciesGroupCode species)
        {
            Boolean useNetPrices = false;
            UserNetPricesSettingsManager userNetPrices = null;
            CostControlTable costControlTable = null;

            if (ServiceManager.Instance.IsServiceLoaded<Teldevex.Heureka.BaseLayer.Projects.IProjectService>())
            {
                var project = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.Projects.IProjectService>.Get()?.ActiveProject;

                if (project != null)
                {
                    // Currently we only access the default, eg. we are not using differnt settings per stand
                    // Thus, we return an empty table if the settings do not exist
                    costControlTable = (CostControlTable)
                        ControlCategory
                        .GetDefault(project, ControlCategoryType.CostControl)
                        .GetControlTable(typeof(CostControlTable), true);
                    // A table that is missing or has no net price setting falls back to price-list
                    // pricing. So does net pricing whose settings object is null.
                    useNetPrices = costControlTable?.UseNetPrices ?? false;
                    if (useNetPrices)
                    {
                        userNetPrices = costControlTable.UserNetPricesSettings;

                        if(userNetPrices == null)
                        {
                            useNetPrices = false;
                        }
                    }                    
                }
            }

            // Value is stored exactly as passed in. It is not recalculated from the part values,
            // so it need not equal their sum.
            Value = value;
            // The array is taken as given, not copied, so the loop below rewrites the caller's
            // volumes in place: timber indices shrink and indices 4, 5 and 6 grow.
            VolumePerQuality = volumePerQuality;

            TopProportion = buckingResult.TopProportion;
            RelativeLengthLastCut = buckingResult.RelativeLengthLastCut;

            ValueTimber = 0;

            // Here we handle depending on pulpwood prices for Distress wood....which we currently count as pulpwood (qi=4).
            for (int qi = 1; qi <= 4; qi++)
            {
                // Logs are indices 1 to 3 and pulpwood is 4. Indices 5 (cull) and 6 (fuelwood)
                // only receive volume here.
                double volume = volumePerQuality[qi];

                double wastePercentage = 0;
                double fuelwoodPercentage = 0;

                // The shares are only set when there is volume. With zero volume they stay 0, and
                // the additions to indices 5 and 6 below add nothing.
                if (qi <= 3 && volume > 0)
                {
                    // Log. Timber percentage = 1 - waste% - fuelwood%
                    // Timber m3 = m3 * waste% + m3 * fuelwood%

                    TimberPricelist.LogParts logPart;
                    logPart = CrossCutter.qualityLogPart[qi];
                    // A species missing from the timber price list gets zero shares, so all of its
                    // log volume stays timber.
                    Double pulppwoodPercentage = pricelist.Timber.ContainsKey(species) ? pricelist.Timber[species].GetTimberWeight(logPart).PulpwoodPercentage * 0.01 : 0;
                    wastePercentage = pricelist.Timber.ContainsKey(species) ? pricelist.Timber[species].GetTimberWeight(logPart).LogCullPercentage * 0.01 : 0;
                    fuelwoodPercentage = pricelist.Timber.ContainsKey(species) ? pricelist.Timber[species].GetTimberWeight(logPart).FuelWoodPercentage * 0.01 : 0;
                    // Clamping the pulpwood and fuelwood shares first, then cull, keeps the total
                    // at or below 1, so the timber volume cannot go negative. Pulpwood itself is
                    // not clamped, so a pulpwood share above 1 still does.
                    if (pulppwoodPercentage + fuelwoodPercentage > 1)
                    {
                        // Example: pulpwood 0.7 and fuelwood 0.5 give fuelwood 0.3. A cull share
                        // of 0.2 is then cut to 0.
                        fuelwoodPercentage = 1 - pulppwoodPercentage;
                    }
                    if (pulppwoodPercentage + fuelwoodPercentage + wastePercentage > 1)
                    {
                        wastePercentage = 1 - pulppwoodPercentage - fuelwoodPercentage;
                    }

                    // The pulpwood, cull and fuelwood shares all come out of the log volume read
                    // before the loop changed anything. Example: 10 m3 with 20% pulpwood, 5% cull
                    // and 10% fuelwood leaves 6.5 m3 of timber.
                    Double timberReduction = (pulppwoodPercentage + wastePercentage + fuelwoodPercentage) * volume;
                    VolumePerQuality[qi] -= timberReduction;

                    // Timber value uses the volume after all shares are removed, at the price
                    // taken from the bucking result for that quality.
                    ValueTimber += VolumePerQuality[qi] * buckingResult.TimberPrice[qi];

                    // DISTRESS PULP
                    if (pulppwoodPercentage > 0)
                    {
                        // The pulpwood share of a log is added to index 4. Because qi reaches 4
                        // only after 1 to 3, this volume then also loses the pulpwood cull and
                        // fuelwood shares.
                        VolumePerQuality[4] += pulppwoodPercentage * volume;
                    }
                }
                else if (qi == 4 && volume > 0)
                {
                    wastePercentage = pricelist.GetPulpWoodWasteProportion(species);
                    fuelwoodPercentage = pricelist.GetPulpwoodFuelwoodProportion(species);
                    // Pulpwood cull and fuelwood shares are capped the same way: the fuelwood
                    // share is kept and cull is cut so that the pulpwood left is not negative.
                    if (wastePercentage + fuelwoodPercentage > 1)
                    {
                        wastePercentage = 1 - fuelwoodPercentage;
                    }
                    VolumePerQuality[qi] -= (wastePercentage + fuelwoodPercentage) * volume;
                }
                // Both sums run for every qi. On the pulpwood branch the shares are applied to the
                // pulpwood volume read at the start of that pass, not to the log pulpwood added
                // earlier.
                VolumePerQuality[5] += wastePercentage * volume;
                VolumePerQuality[6] += fuelwoodPercentage * volume;
            }
            
            // Net prices replace every part value, including ValueTimber, and no cost-control
            // corrections are added. The price-list path keeps ValueTimber from the loop and can
            // then add corrections.
            if(useNetPrices)                    // Use net prices if set and available
            {
                calculateValueFromNetPrices(userNetPrices, species);
            }
            else
            {
                ValuePulp = VolumePerQuality[4] * pricelist.Pulp.GetPulpwoodPrice(species);
                ValueWaste = VolumePerQuality[5] * pricelist.LogCullPrice;
                ValueFuelWood = VolumePerQuality[6] * pricelist.FuelWoodPrice;

                if (costControlTable != null)
                {
                    addPriceCorrectionsToValue(costControlTable);
                }
            }            
        }

        /// <summary>
        /// Overrides the calculated value with the net prices defined in
        /// user propertires.
        /// </summary>
        /// <param name="userNetPrices"></param>
        private void calculateValueFromNetPrices(UserNetPricesSettingsManager userNetPrices, SpeciesGroupCode species)
        {
            // Every QualityType except Nothing needs an entry here. An unmapped value would throw
            // KeyNotFoundException in the loop.
            var qualityTypeToProductType = new Dictionary<QualityType, ProductType>
            {
                { QualityType.ButtLog, ProductType.Timber },
                { QualityType.MiddleLog, ProductType.Timber },
                { QualityType.TopLog, ProductType.Timber },
                { QualityType.Pulp, ProductType.Pulp },
                { QualityType.Fuelwood, ProductType.Fuelwood },
                { QualityType.LogCull, ProductType.Cull}
            };

            ValueTimber = 0;
            ValuePulp = 0;
            ValueFuelWood = 0;
            ValueWaste = 0;

            foreach (QualityType qt in Enum.GetValues(typeof(QualityType)))
            {
                if(qt == QualityType.Nothing) { continue;}      // Skip first property, no value

                var productType = qualityTypeToProductType[qt];
                double price = userNetPrices.UserNetPricesSettings.GetValueOrDefault(productType, species);
                // The enum value is used directly as the array index, so QualityType has to follow
                // the same order as the volume indices.
                double volumeMeasure = VolumePerQuality[(int)qt];
                double value = price * volumeMeasure;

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
                    default:
                        break;
	            }		 
            }
        }

        /// <summary>
        /// Add price corrections from Cost and control to value 
        /// If not net prices are used in applied cost and control settings.
        /// </summary>
        /// <param name="costControlTable">The control table that holds correction values</param>
        private void addPriceCorrectionsToValue(CostControlTable costControlTable)
        {
            // Ett alternativt hade varit att skicka med värdena som precalulatedCost (PMC)
            var qualities = new QualityType[]{ QualityType.ButtLog, QualityType.MiddleLog, QualityType.TopLog };

            // Each correction is a price per volume, added on top of the list value: the summed
            // timber volume of indices 1 to 3 times the timber correction, and so on.
            ValueTimber += qualities.Cast<int>().Select(i => VolumePerQuality[i]).Sum() 
                            * costControlTable.VolumePriceCorrection.GetValueOrDefault(ProductType.Timber);
            ValuePulp += VolumePerQuality[4] * costControlTable.VolumePriceCorrection.GetValueOrDefault(ProductType.Pulp);
            ValueWaste += VolumePerQuality[5] * costControlTable.VolumePriceCorrection.GetValueOrDefault(ProductType.Cull);
            ValueFuelWood += VolumePerQuality[6] * costControlTable.VolumePriceCorrection.GetValueOrDefault(ProductType.Fuelwood);
        }        

		/// <summary>
		/// Construktor that interpolates the input values.
		/// </summary>
		/// <param name="value1"></param>
		/// <param name="value2"></param>
		/// <param name="year"></param>
		/// <param name="nbYearsValue2">Number of years when value2 is assumed as year+1.</param>
		public TreeFellingValue(TreeFellingValue value1, TreeFellingValue value2, double year, double nbYearsValue2) : this(value1, value2, Math.Min(year, nbYearsValue2) / nbYearsValue2)
		{
		}

        /// <summary>
        /// Construktor that interpolates the input values.
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        /// <param name="xDiff">A clenched diff between proportion of years to interpolate between, [0,1]</param>
        public TreeFellingValue(TreeFellingValue value1, TreeFellingValue value2, double xDiff)
        {
            // Every field is interpolated on its own. The parts are therefore not re-derived from
            // the interpolated volumes.
            Value = HMath.InterpolateLinear(value1.Value, value2.Value, xDiff, true);

            VolumePerQuality = new double[CrossCutter.QualityTypeCount];
            // Index 0 is not interpolated and stays 0.
            for (int qi = 1; qi <= 6; qi++) // Counts up to include fuel wood
                VolumePerQuality[qi] = HMath.InterpolateLinear(value1.VolumePerQuality[qi], value2.VolumePerQuality[qi], xDiff, true);
            TopProportion = HMath.InterpolateLinear(value1.TopProportion, value2.TopProportion, xDiff, true);
            ValueTimber = HMath.InterpolateLinear(value1.ValueTimber, value2.ValueTimber, xDiff, true);
            ValuePulp = HMath.InterpolateLinear(value1.ValuePulp, value2.ValuePulp, xDiff, true);
            ValueWaste = HMath.InterpolateLinear(value1.ValueWaste, value2.ValueWaste, xDiff, true);
            ValueFuelWood = HMath.InterpolateLinear(value1.ValueFuelWood, value2.ValueFuelWood, xDiff, true);
            RelativeLengthLastCut = HMath.InterpolateLinear(value1.RelativeLengthLastCut, value2.RelativeLengthLastCut, xDiff, true);
        }
    }
}
