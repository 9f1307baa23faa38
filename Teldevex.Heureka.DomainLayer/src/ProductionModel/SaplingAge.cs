using System;
using System.Collections.Generic;

using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	/// <summary>
	/// A wrapper class used to access different sapling age functions.
	/// </summary>
	internal static class SaplingAge
	{
		//
		// Use this function to assign sapling age to all saplings in the 
		// specified prediction unit. Also use this to assign 
		// sapling age to a newly planted tree.
		//
		public static void AssignSaplingAge(PredictionUnit p, InitialSource initialSource = InitialSource.UseFunction)
		{
			// Ages every sapling in the unit. The overload that takes a single tree still uses the
			// mean height of all saplings in the unit.
			assignSaplingAge(p, p.Trees.SaplingsOnly, initialSource);
		}

		//
		// Use this if you want to assign age to a single
		// sapling. Doesn't make much sense because it will
		// use the mean height of all saplings...
		//
		public static void AssignSaplingAge(PredictionUnit p, Teldevex.Heureka.DomainLayer.Forest.Tree sapling)
		{
			assignSaplingAge(p, new Teldevex.Heureka.DomainLayer.Forest.Tree[] { sapling });
		}

		//
		// This function assigns age to all specified saplings. It uses 
		// an older age function, for historical reasons. We don't want to
		// use this function!!! Set to private so that it isn't used from
		// outside this class.
		//
		private static void assignSaplingAge(
				PredictionUnit p, IList<Teldevex.Heureka.DomainLayer.Forest.Tree> saplingsToAssignAgeTo, 
			InitialSource initialAgeSource = InitialSource.UseFunction)
		{
			Teldevex.Heureka.DomainLayer.Forest.TreeCollection.InnerTreeCollection saplings = p.Trees.SaplingsOnly;
			
			if (saplings.Count > 0)
			{
                SaplingHeightCalculator heights = new SaplingHeightCalculator(saplings);
				
				//
				// The old sapling age function calculated mean height of all saplings
				// on the entire prediction unit. That wasn't correct since SILVIS checks
				// for height only within the geometric tree's region.
				//
				double meanHeight = System.Math.Max(heights.MeanHeight * 10, 5);
                // Site indices are scaled by 10 so they share units with the heights used in this
                // method. Contorta uses the pine site index plus 30.
                double SI = p.Before.SiteIndexPine * 10.0;
                double SI_sall_und_bj = p.Before.SiteIndexSpruce * 10.0;
				double SIC = SI + 30.0;
				
	     		foreach(Teldevex.Heureka.DomainLayer.Forest.Tree saplingTree in saplingsToAssignAgeTo)
				{

		     		float calculatedAge;
					// Trees under 12 get a fixed age of 0.5. The age functions take
					// Math.Log(height - 12), which is undefined at 12 or below.
					if(saplingTree.Height < 12)
					{
						calculatedAge = 0.5f;
					}
					else
					{
						// Trees that already have an age at breast height above 5.5 keep their
						// existing ages untouched.
						if(saplingTree.AgeBH > 5.5)
						{
							continue;
						}
						
						if(saplingTree.IsInitialAgeNull() == false && initialAgeSource == InitialSource.FromDatabase)
						{
							calculatedAge = saplingTree.InitialAge;
						}
						else
						{
							switch(saplingTree.SpeciesGroup)
							{
								case SpeciesGroupCode.Pine:
									calculatedAge = (float)pineSpruceSaplingAge(SI, meanHeight,saplingTree.Height, pineCoeff);
									break;

								case SpeciesGroupCode.Contorta:
									calculatedAge = (float)pineSpruceSaplingAge(SIC, meanHeight, saplingTree.Height, pineCoeff);
									break;
							
								case SpeciesGroupCode.Spruce:
									calculatedAge = (float)pineSpruceSaplingAge(SI_sall_und_bj, meanHeight, saplingTree.Height, spruceCoeff);
									break;

								default:
									double stubInd = 0;
									double euroBirchInd = saplingTree.Species == CommonForestModels.SpeciesCode.BetulaPendula ? 1.0 : 0.0;

									calculatedAge = (float)otherSaplingAge(SI, meanHeight, saplingTree.Height, stubInd, euroBirchInd, otherCoeff);
									break;
							}

							// Clamped below at 0.5. NaN and values over 200 can still reach the
							// range check below.
							calculatedAge = Math.Max(calculatedAge, 0.5f);
						}
					}
				
					if ((calculatedAge < 0) || (Double.IsNaN(calculatedAge)) || (calculatedAge > 200)) // skall vara >= 0 och <= 200
						throw new Teldevex.Heureka.DomainLayer.HeurekaModelErrorException(
							String.Format("Invalid sapling age: {0}, must be > 0 and < 200. \r\n"+
								"Treatment unit: {1} \r\nSapling height: {2} \r\nSpecies: {3}" +
								"Mean height: {4}", calculatedAge, saplingTree.PredictionUnit.TreatmentUnit.Description, 
								saplingTree.Height, saplingTree.Species, meanHeight));
						
					saplingTree.CalculationAgeBH = calculatedAge;
					saplingTree.BiologicalAgeBH = calculatedAge;
					saplingTree.AgeBH = calculatedAge;
		     	}
			}
			else
			{
				foreach (Teldevex.Heureka.DomainLayer.Forest.Tree t in saplingsToAssignAgeTo)
					t.CalculationAgeBH = 0.5f;
			}
		}

		// Coefficients for Pine Age  

		private static double[] pineCoeff = { 2.548, 68.228, -0.002609, 24.54, 0.572, -1.0 };
		private static double[] spruceCoeff = { 2.643, 78.635, -0.002107, 28.862, 0.51, -1.0 };

		private static double[] otherCoeff = { 1.988, 61.889, -1.49, -15.724, 0.0142 };

		private static double pineSpruceSaplingAge(double siteIndex, double meanHeight, double height, double[] coeff)
		{
			// Example with siteIndex=200, meanHeight=20, height=30 and pine coefficients:
			// 2.548*ln18 + 68.228*0.0225 - 0.002609*600 + 24.54*0.01 + 0.572*0.5 - 1, which comes
			// to about 6.8.
			double AGE = 
				  coeff[0] * Math.Log(height - 12)
				+ coeff[1] * Math.Pow(height / siteIndex, 2)
				+ coeff[2] * height * siteIndex /10
				+ coeff[3] * Math.Pow(meanHeight / siteIndex, 2)
				+ coeff[4] * (height - meanHeight) / meanHeight
				+ coeff[5];

			return AGE;
		}

		private static double otherSaplingAge(double siteIndex, double meanHeight, double height,
			double stubInd, double euroBirchInd, double[] coeff)
		{
			return  coeff[0] * Math.Log(height - 12) + 
				coeff[1] * Math.Pow(height / siteIndex, 2) + 
				coeff[2] * meanHeight / siteIndex + 
				coeff[3] * euroBirchInd * Math.Pow(height / siteIndex, 2) +
				coeff[4] * stubInd * (height-50);
		}
	}
}
