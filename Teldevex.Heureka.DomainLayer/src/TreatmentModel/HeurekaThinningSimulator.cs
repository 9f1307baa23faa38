/*
 * Computes a removal fraction for each tree in a thinning and applies it to the trees' residual
 * stem counts. The fraction is linear in a tree's basal area, and its two coefficients are solved
 * so that the removed basal area and the removed stem count reach their targets. Trees whose
 * fraction would leave [uMin, uMax] are fixed at that bound, and the fractions of the others are
 * solved again. The static Thin builds a one-off configuration and specification from its
 * arguments and runs a new simulator with them.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
	/// <summary>
	/// Removal of stems in the main layer
	/// </summary>
	public class HeurekaThinningSimulator : ThinningSimulatorBase
	{
		public HeurekaThinningSimulator(TreatmentModelControlTable configuration) : base(configuration)
		{
		}

		public static bool Thin(TreatmentUnit aTreatmentUnit, double intensity, double form, double uMin, double uMax, double tolerance)
		{
			ThinningSpecification spec = new ThinningSpecification(intensity, false, 0);
			TreatmentModelControlTable configuration = new TreatmentModelControlTable();
			configuration.UMin = uMin;
		    configuration.UMax = uMax;
		    configuration.Tolerance = tolerance;
		    configuration.RelativeDiameter.First = form;
		    // With a minimum diameter of 0, every tree is eligible for removal.
		    configuration.MinDiameterThinning = 0;
		    configuration.ThinningType = CommonForestModels.ThinningSystem.StripRoad;
		    configuration.MaxThinningIntensity = intensity;
			spec.Update(configuration, (IThinningGuide)null, aTreatmentUnit, TreatmentType.Thinning);
			
			HeurekaThinningSimulator sim = new HeurekaThinningSimulator(configuration);
			return sim.Thin(aTreatmentUnit, spec, false);
		}

		protected internal override bool Thin(Teldevex.Heureka.DomainLayer.Forest.TreeCollection trees, double intensity, double form)
		{
			double uMin = Configuration.UMin;
			double uMax = Configuration.UMax;
			double tolerance = Configuration.Tolerance;
			double diameter = Configuration.MinDiameterThinning;

			// Basal area is scaled by 10^4 and its square by 10^8, the square of the same factor,
			// so the two totals stay consistent with each other.
			float[] fractions = GetThinning(trees, trees.After.BasalArea * 10000, trees.After.BasalAreaSqr * 100000000, trees.After.NoOfStems, intensity, form, uMin, uMax, tolerance, diameter);
			bool retVal = false;
			for (int i = 0; i < fractions.Length; i++)
			{
				// Only trees with a nonzero removal fraction are changed, and the result is true
				// when at least one was.
				if (fractions[i] > double.Epsilon)
				{
					Tree tree = trees[i];
					tree.StemsResidual *= (1.0f - fractions[i]);
					retVal = true;
				}
			}

			return retVal;
		}

		public static float[] GetThinning( Teldevex.Heureka.DomainLayer.Forest.TreeCollection trees, double totalBasalArea, double totalBasalAreaSqr, double noOfStems, double intensity, double relativeFraction, double uMin, double uMax, double tolerance)
		{
			return GetThinning(trees, totalBasalArea, totalBasalAreaSqr, noOfStems, intensity, relativeFraction, uMin, uMax, tolerance, 0d);
		}

		/// <summary>
		/// The removed basal area is set to intensity times the total, and the removed stem count
		/// to intensity / relativeFraction^2 times the total. The removed stems' mean basal area is
		/// therefore relativeFraction^2 times the stand's. With intensity 0.3 and relativeFraction
		/// 0.9, this removes 30% of the basal area and 0.3/0.81, about 37%, of the stems.
		/// </summary>
		public static float[] GetThinning(IList<Tree> trees, double totalBasalArea, double totalBasalAreaSqr, double noOfStems, double intensity, double relativeFraction, double uMin, double uMax, double tolerance, double minDiameter)
		{
			if (uMin < 0 || uMin > 0.2)
			{
				throw new ArgumentException("Invalid minimum fraction", "uMin");
			}

			if (uMax < 0.8 || uMax > 1)
			{
				throw new ArgumentException("Invalid maximum fraction", "uMax");
			}

			if (relativeFraction < 0.7 || relativeFraction > 1.3)
			{
				throw new ArgumentException("Invalid relative fraction", "relativeFraction");
			}

			float[] retVal = new float[trees.Count];
			// When there are no stems or no thinning, the result is all zeros.
			if (noOfStems < 0.01 || intensity*relativeFraction == 0) 
			{
				return retVal;
			}

			//We need to copy these values since we have to adjust them in the calculations
			double tBasalArea = totalBasalArea;
			double tBasalAreaSqr = totalBasalAreaSqr;
			double noOfStemsBefore = noOfStems;

			//Select valid trees
			List<Tree> treesValid = new List<Tree>(trees.Count);
			
			foreach (Tree tree in trees)
			{
				// Trees below minDiameter are never thinned and get 0 in the result.
				if (tree.Diameter >= minDiameter)
				{
					treesValid.Add(tree);
				}
			}

			Dictionary<Tree, double> fractions = new Dictionary<Tree, double>();
			double sumOfRemovedBasalAreas = 0;
			double sumOfRemovedNoOfStems = 0;
			bool redo;
            
			do
			{
				redo = false;
				// N - B^2/S is zero exactly when all stems in the remaining totals have the same
				// basal area, and then a linear fraction cannot tell trees apart. In that case
				// every entry gets the plain intensity, including ineligible trees.
				double noOfRemoved = noOfStems - Math.Pow(tBasalArea, 2d)/tBasalAreaSqr;
				if (Math.Abs(noOfRemoved) < 0.00001)
				{
					for (int i = 0; i < retVal.Length; i++)
					{
						retVal[i] = (float)intensity;
					}

					return retVal;
				}

				// a and b solve both targets for the free trees, after subtracting what the trees
				// already fixed at a bound remove.
				double a = 2*(noOfStemsBefore*intensity/Math.Pow(relativeFraction, 2) - sumOfRemovedNoOfStems - noOfStems*intensity - (totalBasalArea*intensity - sumOfRemovedBasalAreas - tBasalArea*intensity)*tBasalArea/tBasalAreaSqr)/noOfRemoved;
				double b = 2*(totalBasalArea*intensity - sumOfRemovedBasalAreas - tBasalArea*intensity - a/2*tBasalArea)/tBasalAreaSqr;

				int count = treesValid.Count;
				// Walks backwards so that RemoveAt does not shift the indices still to visit.
				for (int i = count - 1; i >= 0; i--)
				{
					Tree pTree = treesValid[i];
					double fraction = intensity + b * pTree.BasalArea/2 + a/2;

					// A tree outside the bounds is fixed at the nearest bound and dropped from the
					// free set. Its stems and basal area move from the free totals to the removed
					// sums, and the loop then solves again for the remaining trees.
					if (fraction < uMin || fraction > uMax)
					{
						treesValid.RemoveAt(i);
						if (fractions.ContainsKey(pTree))
						{
							fractions.Remove(pTree);
						}

						redo = true;

						fraction = BaseLayer.HeurekaMath.HMath.MinMax(uMin, fraction, uMax);
						double realStemNo = pTree.StemsResidual * pTree.PredictionUnit.Weight * pTree.PredictionUnit.TreeExpansionFactor;
						tBasalArea -= pTree.BasalArea * realStemNo;
						tBasalAreaSqr -= Math.Pow(pTree.BasalArea, 2) * realStemNo;
						noOfStems -= realStemNo;
						sumOfRemovedBasalAreas += pTree.BasalArea * realStemNo * fraction;
						sumOfRemovedNoOfStems += realStemNo * fraction;
					}

					fractions[pTree] = fraction;
				} 
			} 
			while(redo);

			// Results are written back in the order of the input list.
			for (int i = 0; i < trees.Count; i++)
			{
				Tree tree = trees[i];
				if (fractions.ContainsKey(tree))
				{
					retVal[i] = (float)fractions[tree];
				}
				else
				{
					retVal[i] = 0;
				}
			}

			return retVal;
		}
	}
}
