/*
 * Models an intensive fertilization regime on a treatment unit as a growth adjuster. Fertilize
 * registers an adjuster that remembers the starting period and books fertilizations at year
 * offsets 0, 2 and 4 of that period. Each later call of AdjustGrowth books more fertilizations
 * into the new period. In the first later period whose stand has saplings, it also raises the site
 * index of every prediction unit. Once a final felling falls after the starting period the
 * adjuster stops, and AdjustAfterFinalFelling clears fertilizations and results and restores the
 * unadjusted site index. The static checks use soil, region, spruce site index, stand data and
 * treatment history to decide whether the regime applies.
 */
using System;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
	public class IntensiveFertilizor : TreatmentUnit.IGrowthAdjuster, ICloneable
	{
		/// <summary>
		/// Period in which Fertilize was called; site index adjustment only happens in later
		/// periods.
		/// </summary>
		int _fertilizationPeriod;
		/// <summary>
		/// Period in which the site index was raised; int.MaxValue means not yet raised, which
		/// keeps the activation branch of AdjustGrowth open.
		/// </summary>
		int _activationPeriod;
		private IntensiveFertilizor(int fertilizationPeriod)
		{
			_fertilizationPeriod = fertilizationPeriod;
			_activationPeriod = int.MaxValue;
		}

		private static double getTimeGain(double siteIndex)
		{
			// Gain grows linearly with site index, for example 28 gives 0.2412 + 0.3612 = 0.6024.
			return 0.2412 + 0.0129 * siteIndex;
		}
		private static double getAdjustedSiteIndex(double siteIndex)
		{
			// Raises the site index, for example 28 becomes 33.25; getUnadjustedSiteIndex is its
			// exact inverse, taking 33.25 back to 28.
			return 12.25 + 0.75 * siteIndex;
		}

		private static double getUnadjustedSiteIndex(double siteIndex)
		{
			return ((siteIndex - 12.25) / 0.75);
		}
		public static void Fertilize(TreatmentUnit treatmentUnit, IControlCategory controlCategory)
		{
			treatmentUnit.AddGrowthAdjuster(new IntensiveFertilizor(treatmentUnit.CurrentPeriod));
				// Books fertilizations at offsets 0, 2 and 4 before UpdateAfter runs on the
				// treatment unit.
				for (int i = 0; i < 5; i += 2)
					addTreatments(treatmentUnit, treatmentUnit.CurrentPeriod, i);
			treatmentUnit.UpdateAfter();
		}

		/// <summary>
		/// Returns 1.0 unless the before state has saplings, the latest fertilization found before
		/// a final felling was intensive, and no final felling is as recent as that fertilization.
		/// </summary>
		public static double GetTimeGain(PredictionUnit pUnit)
		{
			TreatmentUnit treatmentUnit = pUnit.TreatmentUnit;
			if ((treatmentUnit.Before.PlotTypes & PlotTypes.Saplings) == 0) return 1.0;

			int fertilization = treatmentUnit.Treatments.Find(TreatmentType.Fertilization, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
			if (fertilization < 0) return 1.0;

			bool intensive = false;
			// Find's result is used as a count of periods back from the current one, so this
			// indexes the period holding that fertilization.
			foreach (Treatment treatment in treatmentUnit.Treatments[treatmentUnit.CurrentPeriod - fertilization])
				if (treatment.TreatmentType == TreatmentType.Fertilization && treatment.FertilizationDetails != null && treatment.FertilizationDetails.Intensive)
				{ intensive = true; break; }
			if (!intensive) return 1.0;

			int finalFelling = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
			// With both values counted back, fertilization >= finalFelling means the fertilization
			// is no more recent than the final felling.
			if (finalFelling > -1 && fertilization >= finalFelling) return 1.0;
			return getTimeGain(pUnit.Before.SiteIndex);
		}

		public static bool IsFertilizedIntensive(TreatmentUnit treatmentUnit)
		{
			int lastFertilization = treatmentUnit.Treatments.Find(TreatmentType.Fertilization, false);
			if (lastFertilization < 0) return false;
			int finalFelling = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
			// A fertilization counted further back than the latest final felling lies before that
			// felling, so it is not reported.
			if (finalFelling >= 0 && lastFertilization > finalFelling) return false;
			foreach (Treatment treatment in treatmentUnit.Treatments[treatmentUnit.CurrentPeriod - lastFertilization])
				if (treatment.TreatmentType == TreatmentType.Fertilization && treatment.FertilizationDetails != null && treatment.FertilizationDetails.Intensive)
					return true;
			return false;
		}

		public bool BeforeTreatment
		{
			get { return true; }
		}


        /// <summary>
        /// Returns true only in the period where the site index is raised; every other path returns
        /// false, even when fertilizations are added.
        /// </summary>
        public bool AdjustGrowth(TreatmentUnit treatmentUnit)
		{
			int currentPeriod = treatmentUnit.CurrentPeriod;
			bool result = false;  // Assume no adjustment

			int endPeriod = treatmentUnit.Treatments.Find (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
			// currentPeriod - endPeriod is the period of the latest final felling; once that is
			// after the starting period, nothing more is done.
			if (endPeriod > -1 && currentPeriod - endPeriod > _fertilizationPeriod )
				return result;

			// add 5 year fertilization treatments after an intermediate treatment has been applied
			if (currentPeriod > _fertilizationPeriod  &&  treatmentUnit.Treatments.Find (currentPeriod - 1, TreatmentType.Fertilization, 1, false) == -1)
				addPreviouslyRemovedFertilizations(treatmentUnit, currentPeriod);

			// Find year from fertilization event...
			double lastFertilizationTime = 0.0;
			if (currentPeriod > 0)
				foreach (Treatment treatment in treatmentUnit.Treatments[currentPeriod - 1])
					if (treatment.TreatmentType == TreatmentType.Fertilization)
						if (treatment.YearOffset > lastFertilizationTime) lastFertilizationTime = treatment.YearOffset;

			// Shifts the last offset of the previous period onto this period's timeline, for
			// example offsets 0, 2, 4 give 4 - 5 = -1; with no fertilization it stays 0.
			if (lastFertilizationTime > 0.0) lastFertilizationTime -= 5.0;  // Annual interval times are 1...5
			
			// Adjust site index
			if (currentPeriod < _activationPeriod  &&  currentPeriod > _fertilizationPeriod)
			{
				// Setting _activationPeriod here means later periods take the overlapping branch
				// below instead of raising the site index again.
				if ((treatmentUnit.Before.PlotTypes & PlotTypes.Saplings) > 0)
				{
					_activationPeriod = currentPeriod;
					foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits)
						pUnit.Before.SiteIndex = getAdjustedSiteIndex(pUnit.Before.SiteIndex);

					// With a last offset of -1 this books offset 4 in the current period.
					addTreatments(treatmentUnit, currentPeriod, lastFertilizationTime + 5);
					result = true;
				}
				else
				{
					// Keeps the activation branch open so a later period with saplings can still
					// raise the site index.
					_activationPeriod = int.MaxValue;
					// With a last offset of -1 this books offsets 1 and 3, keeping two-year
					// spacing across the period boundary; with 0 it books 2 and 4.
					for (double lt = lastFertilizationTime + 2; lt < 4.9; lt += 2)   // Expand the total interval to a maximum of five... 
						addTreatments(treatmentUnit, currentPeriod, lt);
				}
			}
			else if (currentPeriod >= _activationPeriod)
				addTreatments (treatmentUnit, currentPeriod, lastFertilizationTime + 5);  // Adding an overlapping fertilization...
			return result;
		}

		/// <summary>
		/// Removed the intensive fertilization if final felling is applied before site index has changed
		/// </summary>
		/// <param name="treatmentUnit"></param>
		internal static void AdjustAfterFinalFelling(TreatmentUnit treatmentUnit)
		{
			// The returned period is where clearing began; results from it up to the period before
			// the current one are cleared.
			int start = treatmentUnit.Treatments.ClearFertilizationsAtFinalFelling(treatmentUnit.CurrentPeriod, true, 5.0);

			for (int period = start; period < treatmentUnit.CurrentPeriod; period++)
			{
				Result rAfter = treatmentUnit.GetResult (period);
				rAfter.ClearResultsAfter();
			}
			// The after site index is derived from the before value with the inverse formula.
			foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits)
				pUnit.After.SiteIndex = getUnadjustedSiteIndex(pUnit.Before.SiteIndex);
		}

		/// <summary>
		/// Refills the previous period when it has no fertilization. The last offset two periods
		/// back gets the same minus-five shift as in AdjustGrowth, and that period's results are
		/// then cleared.
		/// </summary>
		private static void addPreviouslyRemovedFertilizations(TreatmentUnit treatmentUnit, int currentPeriod)
		{
			double lastTreatmentTime = 0.0;
			foreach (Treatment treatment in treatmentUnit.Treatments[currentPeriod - 2])
				if (treatment.TreatmentType == TreatmentType.Fertilization)
					if (treatment.YearOffset > lastTreatmentTime) lastTreatmentTime = treatment.YearOffset;
			if (lastTreatmentTime > 0.0)
				lastTreatmentTime -= 5.0;
			// A forest plot type gets a single fertilization five years after the last one; other
			// plot types get one every two years.
			if (((int) treatmentUnit.GetBefore (treatmentUnit.CurrentPeriod - 1).PlotTypes & (int)PlotTypes.Forest) > 0)
				addTreatments(treatmentUnit, currentPeriod - 1, lastTreatmentTime + 5.0);
			else
				for (double time = lastTreatmentTime + 2; time < 4.9; time+= 2.0)
					addTreatments(treatmentUnit, currentPeriod - 1, time);
			Result rAfter = treatmentUnit.GetResult (currentPeriod - 1);
			rAfter.ClearResultsAfter();
		}


		private static void addTreatments(TreatmentUnit treatmentUnit, int period, double yearOffset)
		{
			// One Treatment instance is shared by every prediction unit and by the treatment unit
			// itself.
			Treatment t = new Treatment (TreatmentType.Fertilization, yearOffset,
				new Treatment.FertilizationTreatmentDetails (true)); // Assume intensive fertlization..
			foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits)
				pUnit.Treatments.Add (period, t);
			treatmentUnit.Treatments.Add (period, t);
		}

		public static bool CheckSiteRestrictions(TreatmentUnit treatmentUnit, IntensiveFertilizationSiteIndexSettings siRestrictions)
		{
			SiteData siteData = treatmentUnit.SiteData;
			ForestData after = treatmentUnit.After;

			// Wet or dry soil always rejects. In the north moist soil rejects too, and each region
			// has its own upper limit on spruce site index.
			if (siteData.SoilMoistCode == SoilMoistureType.Wet || siteData.SoilMoistCode == SoilMoistureType.Dry) return false;
			if (siteData.PartOfSweden == PartOfSweden.North)
			{
				if (siteData.SoilMoistCode == SoilMoistureType.Moist) return false;
				if (after.SiteIndexSpruce > siRestrictions.North) return false;
			}
			else if (siteData.PartOfSweden == PartOfSweden.Middle)
			{
				if (after.SiteIndexSpruce > siRestrictions.Middle) return false;
			}
			else
			{
				if (after.SiteIndexSpruce > siRestrictions.South) return false;
			}
			return true;
		}

		public static bool CheckStandRestrictions(TreatmentUnit treatmentUnit, double minPropSpruce, MinMax meanHeight, double minStems)
		{
			ForestData after = treatmentUnit.After;
			if (after.NoOfStemsSaplings < minStems) return false;
			// Spruce must make up at least minPropSpruce of sapling stems, for example 0.8 of 1500
			// stems needs 1200 spruce stems; the height range is inclusive.
			if (after.SpeciesNoOfStemsSaplings[SpeciesGroupCode.Spruce] < after.NoOfStemsSaplings * minPropSpruce) return false;
			if (after.MeanHeightMainSaplings < meanHeight.Min || after.MeanHeightMainSaplings > meanHeight.Max) return false;
			return true;
		}

		public static bool IsIntensiveFertilizationApplicable(TreatmentUnit treatmentUnit)
		{
			// Fixed limits: spruce share 0.8, mean height 2 to 4, at least 1500 stems, and site
			// index limits 26, 30 and 34.
			return (CheckSiteRestrictions(treatmentUnit, new IntensiveFertilizationSiteIndexSettings(26, 30, 34)) &&
				CheckStandRestrictions(treatmentUnit, 0.8, new MinMax(2, 4), 1500));
		}
		public static bool IsIntensiveFertilizationApplicable(TreatmentUnit treatmentUnit, double minPropSpruce, MinMax meanHeight, IntensiveFertilizationSiteIndexSettings siRestrictions, double minStems, bool checkStandRestrictions, bool checkTreatments)
		{
			// Stand and treatment checks run only when requested and only while the earlier checks
			// pass.
			bool result = CheckSiteRestrictions(treatmentUnit, siRestrictions);
			if (checkStandRestrictions) if (result) result = CheckStandRestrictions(treatmentUnit, minPropSpruce, meanHeight, minStems);
			if (checkTreatments) if (result) result = checkTreatmentRestrictions(treatmentUnit);

			return result;
		}
		public static bool IsIntensiveFertilizationApplicable(TreatmentUnit treatmentUnit, double minPropSpruce, MinMax meanHeight, IntensiveFertilizationSiteIndexSettings siRestrictions, double minStems, bool checkTreatments)
		{
			// Unlike the overload above, this one always applies the stand check.
			bool result = CheckSiteRestrictions(treatmentUnit, siRestrictions) && CheckStandRestrictions(treatmentUnit, minPropSpruce, meanHeight, minStems);
			if (checkTreatments) if (result) result = checkTreatmentRestrictions(treatmentUnit);
			return result;
		}

		public static bool checkTreatmentRestrictions(TreatmentUnit treatmentUnit)
		{
			// Insensitive fertilization after a final felling....
			int lastFertilization = treatmentUnit.Treatments.Find(TreatmentType.Fertilization, false);
			if (lastFertilization < 0) return true;  // No fertilization is ok...
			int finalFelling = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, false);
			// With both values counted back, the final felling must be more recent than the last
			// fertilization.
			if (finalFelling < 0) return false; // Fertilization without final felling - strange..
			return (finalFelling < lastFertilization);
		}

		public object Clone()
			{
       		// Both fields are ints, so this shallow copy gives the clone its own fertilization and
       		// activation periods.
       		return MemberwiseClone();
			}
    }
}
