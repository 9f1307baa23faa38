/*
 * Derives cleaning parameters for each species setting from one prediction unit's saplings. For
 * the setting's species it sums expansion-weighted stems, mean height and height standard
 * deviation. From those it derives the relative cleaning, the relative height after cleaning and
 * the coefficient of variation after cleaning. Values already present in a setting are kept; only
 * null ones are computed. Each result starts from setting.Clone(), and the results are gathered
 * into a new HeurekaCleaningSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning {
	public class HeurekaCleaningParameterCalculator
	{
		public HeurekaCleaningSettings CalculateSettings(PredictionUnit predictionUnit, HeurekaCleaningSettings settings)
		{
			// Materialized once because each species setting enumerates these saplings three
			// times.
			var trees = new List<Tree>(predictionUnit.Trees.SaplingsOnly);
			return new HeurekaCleaningSettings(settings.AllSpeciesSettings.Values.Select(s => calculateMissingSettingParameters(trees, s)));
		}

		private static HeurekaCleaningSpeciesSettings calculateMissingSettingParameters(IEnumerable<Tree> trees, 
			HeurekaCleaningSpeciesSettings setting)
		{
			var output = setting.Clone();
			// Only the first species decides coniferous or not, which picks the coefficient table
			// for the whole setting.
			var treeType = SpeciesCodeConverter.SpeciesTypeFor(setting.Species.First());
			var noOfStemsBefore = calculateNoOfStemsBefore(trees, setting.Species);
			var meanHeightInMeter = calculateMeanHeightInMeter(trees, setting.Species);
			// The deviation needs the mean in metres first, because it compares heights converted
			// to metres against it.
			var standardDeviationHeight = calculateStandardDeviationHeight(trees, setting.Species, meanHeightInMeter);

			// No stems, or no species match, leads to Reset. This avoids dividing by zero in the
			// variation coefficient and the relative cleaning.
			if (noOfStemsBefore <= double.Epsilon || meanHeightInMeter <= double.Epsilon)
			{
				return output.Reset();
			}
			var varCoeffHeight = standardDeviationHeight / meanHeightInMeter;
			// Held within 0.15 to 1.2; for example, SD 0.5 m over mean 5 m gives 0.1, which
			// becomes 0.15.
			varCoeffHeight = HMath.MinMax(0.15, varCoeffHeight, 1.2);
			// This is the share of stems removed: 4000 before and 2500 target give 0.375. It turns
			// negative when the target exceeds the current stems.
			var relCleaning = calculateRelativeCleaning(noOfStemsBefore, setting.NumberOfTreesAfterThinning);
			// A user-set relative height is used as is and also feeds the variation model below.
			var relHeight = setting.RelativeHeightAfterThinning ?? calculateRelativeHeightAfterCleaning(treeType, relCleaning, varCoeffHeight);
			var varCoeffAfter = setting.VarianceAfterThinning ?? calculateVarCoeffAfter(treeType, relCleaning, relHeight, varCoeffHeight, meanHeightInMeter);

			return output.Set(relHeight, varCoeffAfter);
		}

		private static double calculateNoOfStemsBefore(IEnumerable<Tree> trees, KeySet<SpeciesGroupCode> species)
		{
			// Each tree is scaled by the expansion factor of its own prediction unit.
			return trees.Where(t => species.Contains(t.SpeciesGroup))
									.Sum(tree => tree.Stems * tree.PredictionUnit.TreeExpansionFactor);
		}

		private static double calculateMeanHeightInMeter(IEnumerable<Tree> trees, KeySet<SpeciesGroupCode> species)
		{
			double sum = 0, numberOfTrees = 0;
			foreach (
				var tree in trees.Where(t => species.Contains(t.SpeciesGroup))) {
					sum += tree.Stems * tree.PredictionUnit.TreeExpansionFactor * tree.Height;
					numberOfTrees += tree.Stems * tree.PredictionUnit.TreeExpansionFactor;
			}
			// An empty selection returns 0, which triggers the Reset above.
			if (numberOfTrees <= 0)
			{
				return 0;
			}
			return 0.1 * (sum / numberOfTrees); //multiply with 0.1 = convert cm to m
		}

		

		private static double calculateStandardDeviationHeight(IEnumerable<Tree> trees, KeySet<SpeciesGroupCode> species, double meanHeight)
		{
			double sum = 0, numberOfTrees = 0;
			foreach (var tree in trees.Where(t => species.Contains(t.SpeciesGroup))) {
				sum += tree.Stems * tree.PredictionUnit.TreeExpansionFactor * Math.Pow(tree.Height * 0.1 - meanHeight, 2);
				numberOfTrees += tree.Stems * tree.PredictionUnit.TreeExpansionFactor;
			}
            // This is a weighted sample deviation using the n − 1 divisor; a total weight of 1 or
            // less yields 0.
            if (numberOfTrees <= 1) return 0;
            return Math.Sqrt(sum / (numberOfTrees - 1));
		}

		private static double calculateRelativeCleaning(double noOfStemsBefore, double noOfStemsAfter)
		{
			return (noOfStemsBefore - noOfStemsAfter) / noOfStemsBefore;
		}

		private static double calculateRelativeHeightAfterCleaning(Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesType treeType, double relCleaning, double varCoeffHeight)
		{
			double[] table1 = {1.1187, -0.2621, -0.1017, 0.7065};
			double[] table2 = {1.0562, -0.2176, -0.253, 0.9367};

			double[] pars = treeType == SpeciesType.Coniferous ? table1 : table2;
			// The model is linear in relative cleaning and variation, plus their product.
			return pars[0]+pars[1]*relCleaning+pars[2]*varCoeffHeight+pars[3]*relCleaning*varCoeffHeight;
		}


		private static double calculateVarCoeffAfter(Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesType treeType, double relCleaning, double relHeight, double varCoeffHeight, double meanHeight)
		{
			double[] table1 = { 1.3058, -0.183, -0.2083, -0.2368, -0.0219 };
			double[] table2 = { 1.2609, -0.6591, -0.1792, -0.1392, -0.0122 };
			double[] pars = treeType == SpeciesType.Coniferous ? table1 : table2;
			// Unlike the height model, this one also uses the mean height in metres and the
			// relative height.
			double value = pars[0] + pars[1] * relCleaning + pars[2] * relCleaning*varCoeffHeight+ pars[3]*relHeight + pars[4]*meanHeight;
			// Held within 0.06 to 1.4.
			value = HMath.MinMax(0.06, value, 1.4);
			return value;
			
		}
	}
} // end of namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
