using System;
using System.Linq;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using ThinningSpecification = Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning.ThinningSpecification;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
	/// <summary>
	/// Functionality for thinning simulation, based on Hugin's ThinningModule.frm
	/// </summary>
	public class HuginThinningSimulator : ThinningSimulatorBase
	{
		#region Constructors

		public HuginThinningSimulator(TreatmentModelControlTable configuration)
			: base(configuration)
		{
		}
		#endregion

		/// <summary>
		/// Simulates thinning in a treatment unit. Trees with stem count zero are ignored.
		/// </summary>
		/// <param name="treatmentUnit">The treatment unit to thin.</param>
		/// <param name="minDiameter">The minimum stem diameter to consider for thinning.</param>
		/// <param name="intensity">Thinning intensity [0,1]</param>
		/// <param name="seedTreeFinalFelling">The (seed tree) final felling was executed.</param>
		/// <param name="retainedSpecies">The speiceis that should be retained in the seed tree final felling operation</param>
		/// <returns><c>true</c> if any thinning remains after minimum DBH restrictions; <c>false</c> otherwise.</returns>
		public bool SeedTreeFinalFelling(TreatmentUnit treatmentUnit, double minDiameter, double intensity, Treatment seedTreeFinalFelling, SpeciesGroupCode retainedSpecies)
		{
			//call the thinning module
			var thinner = new HuginOldThinningSimulator(Configuration);
			// Delegates to HuginOldThinningSimulator, built fresh on each call with the same
			// configuration; the result is passed through unchanged.
			return thinner.SeedTreeFinalFelling(treatmentUnit, minDiameter, intensity, seedTreeFinalFelling, retainedSpecies);
		}

		/// <summary>
		/// Perform stem removal on a tree collection.
		/// </summary>
		/// <param name="trees">The trees to remove stems from.</param>
		/// <param name="totalThinningGrade">Total thinning grade to remove.</param>
		/// <param name="specification">Specification for the thinning operation.</param>
		/// <returns>true if any thinning was possible; false otherwise</returns>
		protected internal override bool Thin(TreeCollection trees, double totalThinningGrade, ThinningSpecification.ThinningClassSpecification specification)
		{
			TreeCollection.InnerTreeCollection innerTrees = trees.Valid;
			//Empty list, do nothing.
			if (innerTrees.Count == 0)
				return false;
            // A null specification or a non-positive intensity means nothing is removed, so the
            // method returns false before any class limits are computed.
            if (specification == null || specification.Intensity <= 0)
                return false;
            
			//Array storing data about diameter classes to thin
			double[] classSpecification = getDiamLimits(trees, innerTrees);
			
			// The selector gives each tree's weight in the class shares, so the relative shares
			// below are shares of that variable and not of stem counts.
			var selector = GetTreeVariable(ThinVariable);

			//Adjustment coefficient for thinning intensity
			double corr = GetAdjustedThinningGrade(totalThinningGrade, innerTrees, specification.Intensity);

			//Round1: Calculate each trees share of thinning grade according to their diameter class
			double[] relativeThinningGrade = new double[4];
			// The candidate filter is taken again before the second pass instead of being reused,
			// so both passes ask a newly obtained predicate.
			var hasPermissionToThin = ThinningCandidate();
            foreach (var tree in innerTrees)
			{
				if (!hasPermissionToThin(tree))
					continue;
			    int diameterClass = getThinningModelDiameterClass(tree.Diameter, classSpecification);
				relativeThinningGrade[diameterClass] += selector(tree);
			}

			// When no tree passes the filter, or every weight is zero, the sum is zero and the
			// shares stay all zero instead of being divided by zero.
			double sum = relativeThinningGrade.Sum();
			if (sum > 0)
			{
				for (int i = 0; i < relativeThinningGrade.Length; i++)
				{
					relativeThinningGrade[i] = relativeThinningGrade[i] / sum;
				}
			}
			// The returned values are removal fractions per class, not shares of the total; they
			// may add up to less than the requested thinning grade.
			double[] relativeThinningGradeClasses = thinningDiameterClassDistribution(relativeThinningGrade, specification, corr).ToArray();
			//And last thinne the trees
			bool thinningDone = false;
            hasPermissionToThin = ThinningCandidate();
            foreach (var tree in innerTrees)
			{
				if (!hasPermissionToThin(tree))
					continue;
				int diameterClass = getThinningModelDiameterClass(tree.Diameter, classSpecification);
				// Classes whose removal fraction is zero or below double.Epsilon are left alone,
				// so they never set thinningDone.
				if (relativeThinningGradeClasses[diameterClass] > double.Epsilon)
				{
					thinningDone = true;
					// Each stem count is scaled by the class fraction; a fraction of 0.25 turns
					// 400 residual stems into 300. The cast to float is there because
					// StemsResidual is a float.
					tree.StemsResidual *= 1f - (float)relativeThinningGradeClasses[diameterClass];
				}
			}
			return thinningDone;
		}
		
		/// <summary>
		/// Calculates the thinning model mean and min/max limits for thinning
		/// </summary>
		/// <param name="trees">The trees.</param>
		/// <param name="treesToThin">The trees allowed for thinning.</param>
		private double[] getDiamLimits(TreeCollection trees, IEnumerable<Tree> treesToThin)
		{
			// Only trees with residual stems set the minimum. If none qualify, minDiameter stays
			// at double.MaxValue and the first limit becomes very large.
			double minDiameter = double.MaxValue;
			foreach (var tree in treesToThin)
			{
				if (tree.Diameter < minDiameter && tree.StemsResidual > 0)
				{
					minDiameter = tree.Diameter;
				}
			}
			var after = trees.After;
			double maxDiameter = after.MaxDiameter;
			var result = new double[3];
			// The limits are the midpoint of min and mean, the mean, and the midpoint of mean and
			// max. For example, min 10, DG 20 and max 40 give 15, 20 and 30.
			result[1] = after.MeanDiameterDG;
			result[0] = (minDiameter + result[1]) / 2; 
			result[2] = (result[1] + maxDiameter) / 2;
			return result;
		}

		/// <summary>
		/// Gets the thinning class of a diameter.
		/// </summary>
		/// <param name="diameter">The diameter.</param>
		/// <param name="diamLimits">The diameter limits.</param>
		/// <returns></returns>
		private int getThinningModelDiameterClass(float diameter,double[] diamLimits)
		{
			// Upper limits are inclusive, so a diameter equal to a limit falls into the lower
			// class.
			if (diameter <= diamLimits[0])
				return 0;
			if (diameter <= diamLimits[1])
				return 1;
			if (diameter <= diamLimits[2])
				return 2;
			return 3;
		}

		/// <summary>
		/// List of species of the constituents of the SpeciesCollection type.
		/// </summary>
		private static readonly SpeciesGroupCode[] _species = SpeciesCollectionBase<double>.Keys;

		/// <summary>
		/// Given the relative distribution between the four diameter classes, calculates the thinning grade of each class.
		/// </summary>
		/// <param name="relativeThinningGradeClass"></param>
		/// <param name="classSpecification"></param>
		/// <param name="corr"></param>
		private IList<double> thinningDiameterClassDistribution(double[] relativeThinningGradeClass,
			ThinningSpecification.ThinningClassSpecification classSpecification, double corr)
		{
			// An intensity of 1e-06 or less gives four zero fractions, and the distribution step
			// is skipped.
			if (classSpecification.Intensity <= 1e-06)
	        {
		        return new [] { 0.0, 0.0, 0.0, 0.0 };
	        }
            //Logarithmic thinning shape defines share of thinning grade between the two smaller diameter classes (1,2) and two larger (3,4)
	        double proportionSmallerClasses = relativeThinningGradeClass[0] + relativeThinningGradeClass[1];
	        // The AboveBelow split puts classes 0 and 1 into the "min" group and classes 2 and 3
	        // into the "max" group. The larger group's share is passed as class 1 of the helper.
	        double proportionLargerClasses = 1 - proportionSmallerClasses;
			distributeThinningGradeBetweenClasses(classSpecification.Intensity * corr, proportionLargerClasses, proportionSmallerClasses, classSpecification.AboveBelow, out var relativeThinningGradeMaxClass, out var relativeThinningGradeMinClass);
	        //Within the smaller classes, thinning grade is distributed between the two at a poportion defined by parameter "Second smallest/Smallest", class distribution
	        double basalAreaPropSmaller = relativeThinningGradeClass[0] > 0 ? relativeThinningGradeClass[0] / (relativeThinningGradeClass[0] + relativeThinningGradeClass[1]) : 0;
	        double basalAreaPropLarger = 1 - basalAreaPropSmaller;
			// If class 0 has no weight, its proportion is zero, and the helper then gives the
			// whole small-group grade to class 1.
			distributeThinningGradeBetweenClasses(relativeThinningGradeMinClass, basalAreaPropLarger, basalAreaPropSmaller, classSpecification.SecondSmallestSmallest, out var relativeThinningGradeMin2Class, out var relativeThinningGradeMin1Class);
	        //Within the large classes, thinning grade is distributed between the two at a poportion defined by parameter "Largestt/Second largest", class distribution
	        double basalAreaPropLarger2 = relativeThinningGradeClass[2] > 0 ? relativeThinningGradeClass[2] / (relativeThinningGradeClass[2] + relativeThinningGradeClass[3]) : 0;
	        double basalAreaPropSmaller2 = 1 - basalAreaPropLarger2;
	        // The largest class comes back as Max2, so the returned order is smallest to largest:
	        // Min1, Min2, Max1, Max2.
	        distributeThinningGradeBetweenClasses(relativeThinningGradeMaxClass, basalAreaPropSmaller2, basalAreaPropLarger2, classSpecification.LargestSecondLargest, out var relativeThinningGradeMax2Class, out var relativeThinningGradeMax1Class);
	        //Do not match total thinning grade, total weights may sum up to less than one if the thinning proportion in a diameter class can not be higher than one.
	        return new[] {relativeThinningGradeMin1Class, relativeThinningGradeMin2Class, relativeThinningGradeMax1Class, relativeThinningGradeMax2Class};
		}

		/// <summary>
		/// Helper method, distributes thinning grade between two classes
		/// </summary>
		/// <param name="totalProportion">Total thinning grade/amount</param>
		/// <param name="basalAreaProportionClass1">smallest basal area proportion of the two classes</param>
		/// <param name="basalAreaProportionClass2">second smallest basal area proportion of the two classes</param>
		/// <param name="distributionCoefficient">Between 0 and 1. Relative share of thinning grade in class relative to what it would nominally have been (share of the thinning grade in this class proportional to basal area)</param>
		/// <param name="relativeThinningGradeClass1">Relative share of thinning grade of the smallest of the two classes compared to basal area</param>
		/// <param name="relativeThinningGradeClass2">Relative share of thinning grade of the second smallest of the two classes compared to basal area</param>
		protected static void distributeThinningGradeBetweenClasses(double totalProportion, double basalAreaProportionClass1, double basalAreaProportionClass2, double distributionCoefficient, out double relativeThinningGradeClass1, out double relativeThinningGradeClass2)
		{
            // An empty first class gets nothing and the second class takes the full proportion.
            // This also avoids dividing by that near-zero share in the bounds.
            if (basalAreaProportionClass1 <= 1e-06)
            {
                relativeThinningGradeClass2 = totalProportion;
                relativeThinningGradeClass1 = 0;
                return;
            }
            // This is the mirror case: an empty second class gets nothing and the first class
            // takes the full proportion.
            if (basalAreaProportionClass2 <= 1e-06)
            {
                relativeThinningGradeClass1 = totalProportion;
                relativeThinningGradeClass2 = 0;
                return;
            }
            //Max distribution coefficient is defined by the limitation that proportion of thinning grade removal may not be larger than one or below zero
	        //The gradient is proportional to the basal area i.e. all else being respected, the slope is higher in the class with larger basal area
	        double maxBound = Math.Max(-totalProportion / basalAreaProportionClass2, (totalProportion - 1) / basalAreaProportionClass1); //Lambda1
	        // Lambda is clamped so that both results stay within [0,1]. For total 0.3 with shares
	        // 0.6 and 0.4, the bounds are [-0.75, 0.5], so a coefficient of 1 becomes 0.5.
	        double minBound = Math.Min(totalProportion / basalAreaProportionClass1, (1 - totalProportion) / basalAreaProportionClass2); //Lambda2
	        double lambda0 = HMath.MinMax(maxBound, distributionCoefficient, minBound); //Distribution coefficient Lambda = Lambda0

			// The shift is weighted by the other class's share, which keeps share1*result1 +
			// share2*result2 equal to totalProportion. With the numbers above, this gives 0.5 and
			// 0.0.
			relativeThinningGradeClass1 = totalProportion + lambda0 * basalAreaProportionClass2;
			relativeThinningGradeClass2 = totalProportion - lambda0 * basalAreaProportionClass1;
		}
	}
}
