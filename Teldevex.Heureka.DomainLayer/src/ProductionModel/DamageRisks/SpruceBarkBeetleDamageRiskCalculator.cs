using System;
using System.Linq;

using log4net;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;


namespace Teldevex.Heureka.DomainLayer.ProductionModel.DamageRisks
{
	/// <summary>
	/// Calculates a damage risk index for spruce bark beetles (Ips Typographus) given the variables conditions.
	/// Index is scaled from 0 (low risk) to 1 (high risk)
	/// </summary>
	/// <remarks>
	/// Calculation according to "Bark beetle modeling as support for stakeholder understanding of forest 
	/// damage management" (Acta Universitatis Agriculturae Sueciae  2012:126)
	/// </remarks>                                        
	public static class SpruceBarkBeetleDamageRiskCalculator
	{
		/// <summary>
		/// Weights are applied element by element to the seven class scores in the local coeffs
		/// array, so the two arrays must keep the same order and length.
		/// </summary>
		private static readonly double[] Coefficients = new double[]
                                                            {
                                                                1.0, // Spruce basal area
                                                                0.2, // Birch share
                                                                0.7, // Water availability
                                                                1.0, // Temperature sum
                                                                0.4, // Closure
                                                                0.5, // Evenage type
                                                                0.3  // Recent storm felling
                                                            };

		/// <summary>
		/// Calculates the bark beetle damage risk index for a tUnit and period
		/// </summary>
		/// <param name="tUnit"></param>
		/// <param name="period"></param>
		/// <param name="before"></param>
		public static double CalculateDamageRiskIndex(TreatmentUnit tUnit, int period, bool before)
		{
			// Only periods up to the unit's current period have results to read from.
			if (period > tUnit.CurrentPeriod)
				throw new ArgumentOutOfRangeException("period", "Attempting to calculate damage risk index for a period not yet reached");

			// The before flag picks the state ahead of the period's treatment, otherwise the
			// residual state left after it.
			ForestData forestData = before ? tUnit.GetBefore(period) : tUnit.GetAfter(period);
			SpeciesData speciesData =  before ? tUnit.GetResult(period).Before<SpeciesData>().FirstOrDefault() : tUnit.GetResult(period).After<SpeciesData>().FirstOrDefault();
			EvenAgedData evenaged = before ? tUnit.GetResult(period).Before<EvenAgedData>().FirstOrDefault() : tUnit.GetResult(period).After<EvenAgedData>().FirstOrDefault();


			// If we don't have the datas yet, return 0
			if (speciesData == null)
				return 0;

			// A missing species or even-aged result means the period has not been computed yet,
			// and the risk is reported as zero.
			if (evenaged == null)
				return 0;

			double[] coeffs = new double[7];

			// Something wrong, tUnit with no trees or something like that
			if (forestData.Volume <= 0)
				return 0;

			// Calculate Diameter Growth Volume
			// No risk if <20
			double dgv = getDgv(tUnit, period, before, SpeciesGroupCode.Spruce);
			// A weighted spruce diameter below 20 returns zero at once, before any other factor is
			// scored.
			if (dgv < 20)
				return 0;


			// Spruce Basal Area
			double spruceBasalArea = forestData.SpeciesVolume[SpeciesGroupCode.Spruce];
			// With no spruce volume at all the index is zero, not the lowest class score of 0.1.
			if (spruceBasalArea < double.Epsilon)
				return 0;
			if (spruceBasalArea < 25)
				coeffs[0] = 0.1;
			else if (spruceBasalArea < 50)
				coeffs[0] = 0.2;
			else if (spruceBasalArea < 100)
				coeffs[0] = 0.4;
			else if (spruceBasalArea < 150)
				coeffs[0] = 0.6;
			else if (spruceBasalArea < 200)
				coeffs[0] = 0.8;
			else
				coeffs[0] = 1.0;


			// Birch basal Area
			double birchBasalArea = forestData.SpeciesVolume[SpeciesGroupCode.Birch];
			// Birch lowers the index, so with its weight of 0.2 a stand holding 40 or more of
			// birch loses 0.2 in total.
			if (birchBasalArea < double.Epsilon)
				coeffs[1] = 0.0;
			else if (birchBasalArea < 10)
				coeffs[1] = -0.2;
			else if (birchBasalArea < 20)
				coeffs[1] = -0.4;
			else if (birchBasalArea < 30)
				coeffs[1] = -0.6;
			else if (birchBasalArea < 40)
				coeffs[1] = -0.8;
			else
				coeffs[1] = -1.0;


			// Water availablity
			double[] soilMoistCodeMultipliers = new double[] { 0.0, 1.0, 1.0, 0.8, 0.5, 0.2 };
			// The soil moisture code is used directly as an array index, so only codes 0 to 5 are
			// valid; code 0 scores nothing.
			coeffs[2] = soilMoistCodeMultipliers[(int)tUnit.SiteData.SoilMoistCode];


			// Temperature sum is TUnit weighted average of prediction unit values
			double tempSum = getTemperatureSum(tUnit, period, before);
			// A temperature sum of 745 or less returns zero no matter what the other factors are.
			if (tempSum <= 745)
				return 0;
			else if (tempSum < 870)
				coeffs[3] = 0.25;
			else if (tempSum < 1370)
				coeffs[3] = 0.5;
			else if (tempSum < 1610)
				coeffs[3] = 0.75;
			else
				coeffs[3] = 1.0;


			// Closure is weighted average of PU closures
			double closure = Math.Round(getClosure(tUnit, period, before), 1);
			// Closure is rounded to one decimal before banding, so 0.44 falls into the lowest
			// band. The scores do not fall steadily: a closure above 0.8 scores 0.3, which is more
			// than the middle bands.
			if (closure <= 0.4)
				coeffs[4] = 0.4;
			else if (closure <= 0.6)
				coeffs[4] = 0.2;
			else if (closure <= 0.8)
				coeffs[4] = 0.1;
			else
				coeffs[4] = 0.3;


			// Evenaged type
			double[] evenagedtypeMultipliers = new double[] { 0.0, 1.0, 0.9, 0.5 };
			// The even-aged type is used directly as an index, so only types 0 to 3 are valid.
			coeffs[5] = evenagedtypeMultipliers[(int)evenaged.EvenAgedType];


			// Recent storm felling
			coeffs[6] = recentStorm(tUnit, period) ? 1 : 0;


			// Put them together
			double index = 0.0;
			// The result is a weighted sum with no clamping. For example, spruce 1.0, birch 0,
			// water 1.0, temperature 1.0, closure 0.4, type 1.0 and storm 1 give 1.0 + 0.7 + 1.0 +
			// 0.16 + 0.5 + 0.3 = 3.66.
			for (int i = 0; i < coeffs.Length; i++)
				index += coeffs[i] * Coefficients[i];

			return index;
		}


		/// <summary>
		/// Calculates the weighted Diameter Growth Volume (from tUnit.predictionUnit.Trees with growing stock available).
		/// </summary>
		/// <param name="tUnit"></param>
		/// <param name="period"></param>
		/// <param name="before"></param>
		/// <param name="species"></param>
		/// <returns></returns>
		private static double getDgv(TreatmentUnit tUnit, int period, bool before, SpeciesGroupCode species)
		{
			// Each tree is weighted by stems times diameter squared, so the result is a
			// basal-area-weighted mean diameter. For example, one stem of 10 and one of 30 give
			// (1000 + 27000) / (100 + 900) = 28.
			double wsum = 0;		// sum of tree weights _with_ growing stock (excludes ingrowth)
			double gdv = 0;			// weighted sum of diameters

			foreach (PredictionUnit pu in tUnit.PredictionUnits)
				foreach (Tree tree in pu.Trees)
				{
					TreeCategoryType treeCategory = before ? tree.TreeCategoryArray[period] : tree.TreeCategoryResidualArray[period];
					// Only tree categories ordered at or below IngrownTree (standing trees, no saplings) are counted.
					if (tree.SpeciesGroup == species && treeCategory <= TreeCategoryType.IngrownTree)
					{
						double n = (before ? tree.StemsArray[period] : tree.StemsResidualArray[period]) * pu.TreeExpansionFactor;
						double diameter = tree.DiameterArray[period];

						double diameter2 = diameter * n * diameter;
						double diameter3 = diameter2 * diameter;

						wsum += diameter2;
						gdv += diameter3;
					}
				}

			// Weighted value of DGV
			if (wsum > 0)
				return gdv / wsum;

			// No growing stock present
			return 0;
		}

		/// <summary>
		/// Calculates the temperature sum (weighted)
		/// </summary>
		/// <param name="tUnit"></param>
		/// <param name="period"></param>
		/// <param name="before"></param>
		/// <returns></returns>
		private static double getTemperatureSum(TreatmentUnit tUnit, int period, bool before)
		{
			double sum = 0;
			double wsum = 0;
			foreach (PredictionUnit pu in tUnit.PredictionUnits)
			{
				// Each prediction unit is weighted by its weight times its basal area, so a unit
				// with no basal area adds nothing.
				double weight = pu.Weight * (before ? pu.Trees.GetBefore(period).BasalArea : pu.Trees.GetAfter(period).BasalArea);
				PredictionUnit.Period puPeriod = (before ? pu.BeforeArray[period] : pu.AfterArray[period]);

				sum += puPeriod.TemperatureSum * weight;
				wsum += weight;
			}

			if (wsum > 0)
				return sum / wsum;

			// no basal area, return 0. Should never happen
			return 0;
		}


		/// <summary>
		/// Calculates the closure, weighted.
		/// </summary>
		/// <param name="tUnit"></param>
		/// <param name="period"></param>
		/// <param name="before"></param>
		/// <returns></returns>
		private static double getClosure(TreatmentUnit tUnit, int period, bool before)
		{
			double sum = 0;
			double wsum = 0;
			foreach (PredictionUnit pu in tUnit.PredictionUnits)
			{
				// weigt of PreditionUnit
				double weight = pu.Weight * (before ? pu.Trees.GetBefore(period).BasalArea : pu.Trees.GetAfter(period).BasalArea);

				// Closure must be calculated
				PredictionUnit.Period puPeriod = (before ? pu.BeforeArray[period] : pu.AfterArray[period]);
				// The aggregate chosen here must match the before flag, because
				// Closure.CalculateClosure is given both the flag and this aggregate.
				TreeCollection.AggregatedValues puTreeCollection = before ? pu.Trees.GetBefore(period) : pu.Trees.GetAfter(period);
				double closure = Closure.CalculateClosure(pu, period, before, puTreeCollection, puPeriod);

				sum += closure * weight;
				wsum += weight;
			}
			if (wsum > 0)
				return sum / wsum;

			// no basal area, return 0
			return 0;
		}


		/// <summary>
		/// Tests if the tunit has any treatments with storm damage in current period or the previous one
		/// </summary>
		/// <param name="tUnit"></param>
		/// <param name="period"></param>
		private static bool recentStorm(TreatmentUnit tUnit, int period)
		{
			Predicate<int> stormInPeriod = i => tUnit.GetResult(i).Treatment<TreatmentData>().Any(td => td.StormFellingOccured);

			// Current or last period storm occured?
			return stormInPeriod(period) || (period > 0 && stormInPeriod(period - 1));
		}
	}
}
