/*
 * Estimates one period of height growth for saplings and stores it in each sapling's HeightGrowth.
 * Both public overloads call one private routine. It first derives stand-level covariates once for
 * the whole unit: a height-weighted sapling mean height, sapling and larger-tree height-squared
 * sums, site indicators and the after temperature sum. It then evaluates a log-linear species
 * model for each requested sapling. When the unit holds no saplings, nothing is assigned, not even
 * to a sapling passed in singly.
 */
using System;
using System.Collections.Generic;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	/// <summary>
	/// Base class for sapling height growth estimation models.
	/// </summary>
	/// <remarks>
	/// GOTCHA: We should have some method to determine
	/// when assignsaplingposition is called. If it is
	/// called before we have a appropriate value of
	/// mean height, consequences may be irratating ...
	/// </remarks>
	internal interface ISaplingHeightGrowth
	{
		void AssignSaplingHeightGrowth(PredictionUnit pUnit);
		/// <summary>
		/// Even for one sapling, the covariates come from every sapling in the unit.
		/// </summary>
		void AssignSaplingHeightGrowth(PredictionUnit pUnit, Teldevex.Heureka.DomainLayer.Forest.Tree sapling);
	}
	
	/// <summary>
	/// SaplingHeightGrowth
	/// </summary>
	internal class SaplingHeightGrowth : ISaplingHeightGrowth
	{
		public void AssignSaplingHeightGrowth(PredictionUnit pUnit)
		{
			assignSaplingHeightGrowth(pUnit, pUnit.Trees.SaplingsOnly);
		}

		public void AssignSaplingHeightGrowth(PredictionUnit pUnit, Teldevex.Heureka.DomainLayer.Forest.Tree sapling)
		{
			assignSaplingHeightGrowth(pUnit, new Teldevex.Heureka.DomainLayer.Forest.Tree[] { sapling });
		}

		/// <summary>
		/// AssignSaplingHeights
		/// </summary>
		/// <param name="p"></param>
		void assignSaplingHeightGrowth(
			PredictionUnit p, IList<Teldevex.Heureka.DomainLayer.Forest.Tree> saplingsToAssignGrowthTo)
		{
			Teldevex.Heureka.DomainLayer.Forest.TreeCollection.InnerTreeCollection saplings = p.Trees.SaplingsOnly;
			
			if (saplings.Count > 0)
			{
				// Calculation of covariates, pElement1 ...
				//
				SaplingHeightCalculator heights = new SaplingHeightCalculator(saplings, false);
				
				// With before set to false, the calculator weights by after-state stems, and the
				// mean is the sum of stems·height² divided by the sum of stems·height, so taller
				// saplings weigh more.
				double meanHeight    = heights.MeanHeight;
				double totalHeightSqr = heights.TotalHeightSqr;
				double pElement1 = 0;
				
				//
				// Loop through all living non-sapling trees
				//
				foreach (Teldevex.Heureka.DomainLayer.Forest.Tree tree in (IEnumerable<Teldevex.Heureka.DomainLayer.Forest.Tree>)p.Trees)
				{
					// The bitwise test keeps a tree only if neither the Dead nor the Sapling flag
					// is set.
					if ((tree.TreeType & (TreeType.Dead | TreeType.Sapling)) == 0)
					{
						pElement1 += (double)(tree.Stems * Math.Pow((double)tree.Height, 2));
					}
				}

				// This applies the same expansion-factor and 0.0001 scaling the calculator uses
				// for the sapling sum, so the two competition terms share units.
				pElement1 = pElement1 * p.TreeExpansionFactor * 0.0001;
				
				double[] coeff;

				// These 0/1 indicators multiply coefficients 12 to 15; a site that is neither rich
				// nor poor adds nothing for that pair.
				int rich = p.SiteData.IsRich ? 1 : 0;
				int poor = p.SiteData.IsPoor ? 1 : 0;
				int dry = p.SiteData.SoilMoistCode == SoilMoistureType.Dry ? 1 : 0;
				int wet = p.SiteData.SoilMoistCode == SoilMoistureType.Wet ? 1 : 0;
				
				double sumEffektivTemperatur = p.After.TemperatureSum;

				foreach(Teldevex.Heureka.DomainLayer.Forest.Tree t in saplingsToAssignGrowthTo)
				{
					// Saplings with effectively no stems are skipped and keep their previous
					// HeightGrowth.
					if(t.Stems < double.Epsilon) 
					{
						continue;
					}

					// Only Pine and Spruce have their own arrays; every other group, Contorta
					// included, uses birchCoeff.
					if (t.SpeciesGroup == SpeciesGroupCode.Pine)
					{
						coeff = pineCoeff;
					}
					else if (t.SpeciesGroup == SpeciesGroupCode.Spruce)
					{
						coeff = spruceCoeff;
					}
					else
					{
						coeff = birchCoeff;
					}

					float value;

					value = getSaplingHeightGrowth(t.Height, t.AgeBH, 
						meanHeight, totalHeightSqr, pElement1, 
						sumEffektivTemperatur, rich, poor, dry, wet, coeff);

						// The model returns ten times an exponential, so this check in practice
						// catches NaN, for example from a logarithm of a negative argument.
						if ((value < 0) || (Double.IsNaN(value)))
							throw new Teldevex.Heureka.DomainLayer.HeurekaModelErrorException(
								"Invalid growth of height value, must be >= 0");
						
					t.HeightGrowth = value;
				}

			}
		}

		private static double[] pineCoeff = 
		{-1.6170351, -0.09890405, 0.74973747, 0.15139422, 0.0, -0.00015691, -0.37810886, -0.13974062, -0.79427916, -0.06467414, -0.00017948, 0.38994071, 0.03761598,
-0.06217754, -0.06578999, -0.1459378};


		private static double[] spruceCoeff = 
		{-4.588450376, -0.077548344, 0.782370462, 2.761515391, -1.163131649, -0.000907114, -0.618976003,-0.285590921, -0.791554568, -0.017895983, -0.000208723, 0.804316077, 0.055900313,-0.139089705, -0.03524968, -0.027587962};



		private static double[] birchCoeff = 
		{-6.17429242, -0.09966875, 0.80805605, 0.24402112, 0, 0,
-0.30652043,-0.45970361,	-1.3751191, 0, -0.00008821, 0.9622162, 0.14888969,-0.18520694, -0.07541251, -0.1214589};

		/// <summary>
		/// The result is 10·exp(lnLSH), where lnLSH sums the sapling's height, its height relative
		/// to the mean, sapling competition (totHSqr), larger-tree competition (totHSqrStd), age,
		/// log temperature sum and site indicators.
		/// </summary>
		private static float getSaplingHeightGrowth(double height, double age, double meanHeight,
													double totHSqr, double totHSqrStd, double tempSum,
													int rich, int poor, int dry, int wet,
													double[] c)
		{
			double ageBH;
			// Below height 13, the age term uses a tenth of the height instead of AgeBH. Height 8
			// gives 0.8, while height 20 with AgeBH 3 gives 4.3, and the model then takes ln(ageBH
			// + 8).
			if (height < 13)
				ageBH = 0.1 * height;
			else
				ageBH = 1.3 + age;

			double heightDecimeters = 0.1 * height;

			double lnLSH = c[0] + 
				c[1] * heightDecimeters + 
				c[2] * Math.Log(heightDecimeters) +
				c[3] * Math.Log(1.0 + (heightDecimeters/meanHeight)) +
				c[4] * heightDecimeters/meanHeight +
				c[5] * totHSqr / Math.Pow(meanHeight, 2.0) + 
				c[6] * Math.Log(ageBH +8.0) + 
				c[10] * totHSqrStd + 
				c[11] * Math.Log(tempSum) + 
				c[12] * (double)rich + 
				c[13] * (double)poor +
				c[14] * (double)dry +
				c[15] * (double)wet;

			double value = 10 * Math.Exp(lnLSH);
			return (float)value;
		}
	}
}
