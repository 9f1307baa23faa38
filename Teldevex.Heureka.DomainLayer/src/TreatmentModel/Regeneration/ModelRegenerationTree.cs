/*
 * Builds the scale and shape parameters of a height distribution for each tree species in a
 * regenerating stand. Each constructor calls a private Initialize. That method runs the base
 * Initialize with stand-level settings, records whether the method is planting and fixes the stems
 * per species. For each species it then picks a mean height, estimates height variation from a
 * log-linear model and converts the variation and mean height into ScaleParameters and
 * ShapeParameters. The first form covers all species; the second describes one species given by
 * code.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
	/// <summary>
	/// Step1b - Estimate tree height for tree species.
	/// </summary>
	public class ModelRegenerationTree : ModelRegenerationBase
	{
		#region Fields

		/// <summary>
		/// This is 1 for Planting and 0 otherwise; it multiplies the Pl coefficient of the
		/// height-variation model.
		/// </summary>
		private double _plant;

		#endregion

		#region Constructors

		public ModelRegenerationTree(
			bool deterministic, 
			double meanHeightMainSpecies, 
			SpeciesGroupCode speciesToPlant, 
			RegenerationMethodCode regenerationMethod, 
			RegenerationType regenerationType, 
			SpeciesCollection stemsPerSpecies,
			SpeciesCollection meanHeightsSecondarySpecies,
			VegetationType vegetationType, 
			SoilMoistureType soilMoistCode,
			double siteIndex)
			: base(deterministic)
		{
			Initialize(
				meanHeightMainSpecies,
				speciesToPlant,
				regenerationMethod,
				regenerationType,
				stemsPerSpecies,
				meanHeightsSecondarySpecies,
				vegetationType,
				soilMoistCode,
				siteIndex);
		}

		public ModelRegenerationTree(
			bool deterministic,
			double meanHeightMainSpecies,
			SpeciesGroupCode speciesToPlant,
			RegenerationMethodCode regenerationMethod,
			RegenerationType regenerationType,
			double stemsUserSpecies,
			double meanHeightUserSpecies,
			VegetationType vegetationType,
			SoilMoistureType soilMoistCode,
			double siteIndex,
			SpeciesCode speciesCode)
			: base(deterministic)
		{
			Initialize(
				meanHeightMainSpecies,
				speciesToPlant,
				regenerationMethod,
				regenerationType,
				stemsUserSpecies,
				meanHeightUserSpecies,
				vegetationType,
				soilMoistCode,
				siteIndex,
				speciesCode);			
		}

		

		#endregion

		#region Methods

			#region Private methods

		// Initialize the variables for calulation step 1b - Tree height for species Pine, Spruce and Other species.
		private void Initialize(
			double meanHeightMainSpecies, 
			SpeciesGroupCode speciesToPlant, 
			RegenerationMethodCode regenerationMethod, 
			RegenerationType regenerationType,
			SpeciesCollection stemsPerSpecies,
			SpeciesCollection meanHeightsSecondarySpecies,
			VegetationType vegetationType,
			SoilMoistureType soilMoistCode,
			double siteIndex)
		{
			// The base Initialize runs first. Later steps read MeanHeightMainSpecies, which this
			// class never sets itself.
			Initialize(
				meanHeightMainSpecies,
				speciesToPlant,
				regenerationType,
				vegetationType,
				soilMoistCode);
			
			_plant = regenerationMethod == RegenerationMethodCode.Planting ? 1 : 0;

			// StemsPerSpecies is set before the included species are derived and before
			// getProportionOfDeciduousStems sums over it.
			StemsPerSpecies = stemsPerSpecies;
			SetIncludedSpeciesFromStems();

			double proportionOfDeciduousStems = getProportionOfDeciduousStems();

			// One deciduous proportion, computed over all species, feeds every species' variation.
			// The planted species still has a lookup in meanHeightsSecondarySpecies, but
			// meanHeightOfSpecies ignores it.
			foreach (SpeciesGroupCode species in SpeciesIncluded)
			{
				double meanHeight = meanHeightOfSpecies(speciesToPlant, regenerationType,
					meanHeightsSecondarySpecies[species], siteIndex, species);

				calculateShapeAndScaleParameters(meanHeight, species, proportionOfDeciduousStems);
			}
		}

		private void Initialize(
			double meanHeightMainSpecies,
			SpeciesGroupCode speciesToPlant,
			RegenerationMethodCode regenerationMethod,
			RegenerationType regenerationType,
			double stemsUserSpecies,
			double meanHeightUserSpecies,
			VegetationType vegetationType,
			SoilMoistureType soilMoistCode,
			double siteIndex,
			SpeciesCode speciesCode)
		{
			Initialize(
				meanHeightMainSpecies,
				speciesToPlant,
				regenerationType,
				vegetationType,
				soilMoistCode);


			_plant = regenerationMethod == RegenerationMethodCode.Planting ? 1 : 0;

			SpeciesGroupCode species = SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode);

			SpeciesIncluded.Add(species);
			
			// A fresh collection receives stems only for this species, replacing any earlier
			// StemsPerSpecies.
			StemsPerSpecies = new SpeciesCollection();
			StemsPerSpecies[species] = stemsUserSpecies;

			double proportionOfDeciduousStems = getProportionOfDeciduousStems();

			double meanHeight = meanHeightOfSpecies(speciesToPlant, regenerationType,
				meanHeightUserSpecies, siteIndex, species);

			calculateShapeAndScaleParameters(meanHeight, species, proportionOfDeciduousStems);
		}

	
		
	/// <summary>
	/// Each array holds eight coefficients addressed by the Step1b index constants: intercept,
	/// height, log height, log(1 + deciduous proportion), planting, sigmaS, sigmaP and bias.
	/// Contorta and deciduous have a zero planting coefficient, so _plant does not affect them.
	/// </summary>
	private static double[] _step1bCoeffPine = { //tallVintMedel
		-0.2659, -0.22, 0.09529, 0.2492, -0.09183, 0.1036, 0.1136, 0.057 };

		private static double[] _step1bCoeffSpruce = {// tallVintMedel
		-0.3148, -0.199, 0.2473, 0.1965, -0.07971, 0.0537, 0.1058, 0.053};

		private static double[] _step1bCoeffContorta = {// tallVint
		-0.7574, -0.3499, 0.1365, 0.108, 0.0, 0.0347, 0.06, 0.03};

		private static double[] _step1bCoeffDeciduous = {// tallMedel
		-0.7011, -0.2182, 0.1623, 0.779, 0.0, 0.1112, 0.2016, 0.102};

		// intercept
		private const int Step1bInterceptIndex = 0;
		// SIH
		private const int Step1bHIndex = 1;
		// ln(SIH)
		private const int Step1blnHIndex = 2;
		// ln(1+propLauVol)
		private const int Step1blnPIndex = 3;
		// Pl
		private const int Step1bPlIndex = 4;
		// sigmaS (=Sigma of tree height within the stratum/stand)
		private const int Step1bSigmaSIndex = 5;
		// sigmaP
		private const int Step1bSigmaPIndex = 6;
		// bias correction
		private const int Step1bBiasIndex = 7;



		/// <summary>
		/// Calculates the height variation according to step 1b for given species
		/// </summary>
		/// <param name="speciesGroupCode">The species to calculate the height variation for</param>
		/// <param name="speciesHeight">The mean height of the species</param>
		/// <param name="proportionOfDeciduous">The proportion of deciduous tree in the young forest [0..1]</param>
		private double calculateHeightVariation(SpeciesGroupCode speciesGroupCode, double speciesHeight, 
			double proportionOfDeciduous)
		{	
			double result;
			double[] step1bCoeff = getCoefficientArrayHeightVariation(speciesGroupCode);

			// For Pine with mean height 1, no deciduous stems and planting, the sum is -0.2659 -
			// 0.22 + 0 + 0 - 0.09183 + 0.057 = -0.52073. That gives a deterministic variation of
			// about 0.594 before clamping.
			double ln_heightVariation =
				step1bCoeff[Step1bInterceptIndex] +
				step1bCoeff[Step1bHIndex] * speciesHeight +
				step1bCoeff[Step1blnHIndex] * System.Math.Log(speciesHeight) +
				step1bCoeff[Step1blnPIndex] * System.Math.Log(1.0 + proportionOfDeciduous) +
				step1bCoeff[Step1bPlIndex] * _plant +
				step1bCoeff[Step1bBiasIndex];
			
			if(Deterministic)
			{
				result = System.Math.Exp(ln_heightVariation);
			}
			else
			{
				// The stochastic form drops the bias and adds getGaussRandomNumber() times
				// sqrt(sigmaP); for Pine that factor is sqrt(0.1136) ≈ 0.337 on the log scale.
				result = System.Math.Exp(ln_heightVariation - step1bCoeff[Step1bBiasIndex] +
					getGaussRandomNumber() * System.Math.Sqrt(step1bCoeff[Step1bSigmaPIndex]));
			}

			// Both forms are clamped to the inherited MinHeightVariation..MaxHeightVariation
			// range.
			return HMath.MinMax(MinHeightVariation, result, MaxHeightVariation);
		}

		private static double[] getCoefficientArrayHeightVariation(SpeciesGroupCode speciesGroupeCode)
		{
			// Only Pine, Spruce and Contorta have their own arrays; every other group falls to the
			// deciduous coefficients.
			switch(speciesGroupeCode)
			{
				case SpeciesGroupCode.Pine:
					return _step1bCoeffPine;
				case SpeciesGroupCode.Spruce:
					return _step1bCoeffSpruce;
				case SpeciesGroupCode.Contorta:
					return _step1bCoeffContorta;
				default:
					return _step1bCoeffDeciduous;
			}
		}

		private double getProportionOfDeciduousStems()
		{
			// Six groups count as deciduous, and the denominator sums every key of
			// SpeciesCollectionBase. For example, 600 birch and 200 aspen among 2000 stems give
			// 0.4.
			double stemsDecid = StemsPerSpecies[SpeciesGroupCode.Aspen] +
			                    StemsPerSpecies[SpeciesGroupCode.Beech] +
			                    StemsPerSpecies[SpeciesGroupCode.Birch] +
			                    StemsPerSpecies[SpeciesGroupCode.OtherBroadleaf] +
			                    StemsPerSpecies[SpeciesGroupCode.SouthernBroadleaf] +	
			                    StemsPerSpecies[SpeciesGroupCode.Oak];

			double stemsTotal = 0.0;

			foreach (SpeciesGroupCode s in SpeciesCollectionBase<double>.Keys)
				stemsTotal += StemsPerSpecies[s];

			return stemsDecid / stemsTotal;
		}

		private double meanHeightOfSpecies(SpeciesGroupCode speciesToPlant, RegenerationType regenerationType, 
			double meanHeightsSecondarySpecies, double siteIndex, SpeciesGroupCode species)
		{
			double meanHeight;
			// The planted species takes MeanHeightMainSpecies. Another species takes its supplied
			// height when that exceeds double.Epsilon, and otherwise an estimate from regeneration
			// type and site index.
			if (species == speciesToPlant)
			{
				meanHeight = MeanHeightMainSpecies;
			}
			else if (meanHeightsSecondarySpecies > double.Epsilon)
			{
				meanHeight = meanHeightsSecondarySpecies;
			}
			else
			{
				meanHeight = CalculateSecondaryStandMeanHeight(species, regenerationType, siteIndex);
			}
			return meanHeight;
		}

		private void calculateShapeAndScaleParameters(double meanHeight, 
			SpeciesGroupCode species, double proportionOfDeciduous)
		{
			// The same variation feeds both the Beta (scale) and Lambda (shape) calculations, and
			// each result is stored under the species key, overwriting earlier values.
			double heightVariation = calculateHeightVariation(species, meanHeight, proportionOfDeciduous);
			
			//STEP 1b: Beta-coefficient
			double[] coeffStep5Beta = getCoefficientArrayStep5Beta(species);
			ScaleParameters[species] = CalculateBetaParameter(heightVariation, meanHeight, coeffStep5Beta);
			
			//STEP 1b: Lambda-coefficient
			
			double[] coeffStep5Lambda = getCoefficientArrayStep5Lambda(species);
			ShapeParameters[species] = CalculateLambdaParameter(heightVariation, meanHeight, coeffStep5Lambda);
		}

		#endregion

		#endregion
	}

	
}
