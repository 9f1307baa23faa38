/*
 * Decides in which simulation period a regenerated young stand becomes active and what age it has
 * then. It also maps a regeneration method and planted species to regeneration and treatment type
 * codes. AdjustAgeToPeriodTimePoint works out how many years lie between the current period's
 * treatment year and the stand's target point. It then snaps that target to the treatment year of
 * the nearest period and shifts both age and waiting years by the same snapping difference. The
 * result is packed into an ActivationYoungStand, which callers can postpone one period at a time.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
	///=================================================================================================
	/// <summary>
	/// This class handles stand age calculaltion to the simulation periods for
	/// handling regeneration events instead of activating regenerationstand at period with age left from startedYear
	/// </summary>
	public class YoungStandUtilities
	{
		///=================================================================================================
		/// <summary>
		/// Initializes a new instance of the <see cref="YoungStandUtilities"/> class.
		/// </summary>
		/// <param name="treatmentUnit"></param>
		/// <param name="speciesToPlant"></param>
		/// <param name="siteIndexPine"></param>
		/// <param name="siteIndexSpruce"></param>
		public YoungStandUtilities(TreatmentUnit treatmentUnit, SpeciesGroupCode speciesToPlant, double? siteIndexPine, double? siteIndexSpruce)
		{
			// An explicit site index wins; null falls back to the unit's Before state.
			_treatmentUnit = treatmentUnit;
			_siteIndexPine = siteIndexPine ?? treatmentUnit.Before.SiteIndexPine;
			_siteIndexSpruce = siteIndexSpruce ?? treatmentUnit.Before.SiteIndexSpruce;
			_speciesToPlant = speciesToPlant;
		}



		#region ======    Activation point manipulation ==========================
		//=================================================================================================
		public ActivationYoungStand AdjustAgeToPeriodTimePoint(int currentPeriod, double regenerationYear,
						double meanAgeMainSpecies, double plantAge, double? meanAgeFromInputData, IList<double> yearsToStartPeriod)
		{
			// Waiting years = the excess of mean age over the input-data age (floored at 0), minus
			// plant age, plus regeneration year, floored at 0 again. Example: mean age 12, no
			// input age, plant age 2 and regeneration year 3 give 12 - 2 + 3 = 13.
			var yearsDiff = Math.Max(0, Math.Max(0, meanAgeMainSpecies - (meanAgeFromInputData ?? 0)) - plantAge + regenerationYear);

			var treatmentYear = PeriodHandler.GetPeriodRange(currentPeriod).TreatmentYear;
			int foundPeriod;
			// agDiff is how far the nearest period's treatment year lies from the target. With the
			// target 13 years ahead and the nearest treatment year 15 ahead, agDiff is 2; it is
			// negative when the nearest lies earlier.
			var agDiff = getClosestPeriodYear(treatmentYear + yearsDiff, out foundPeriod) - treatmentYear - yearsDiff;

			// Age and waiting years both move by agDiff, so the stand reaches the snapped year at
			// a matching age; in the example, mean age becomes 14 and waiting years 15.
			meanAgeMainSpecies += agDiff;
			yearsDiff += agDiff;

			//The foundPeriod is used to store the simulationperiod around currentPeriod that is closest to the targetyear.

			return new ActivationYoungStand(foundPeriod, -1, meanAgeMainSpecies, plantAge, yearsDiff);
		}

		//=================================================================================================
		private double getClosestPeriodYear(double targetYear, out int activationPeriod)
		{
			// Picks the period whose treatment year is nearest to targetYear, which need not be
			// the current period.
			var closestPeriodRange = PeriodHandler.GetPeriodClosestToTreatmentYear(targetYear);
			activationPeriod = closestPeriodRange.Period;
			return closestPeriodRange.TreatmentYear;
		}

		// ================================================================================
		public static RegenerationType GetRegenerationType(SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod)
		{
			if (regenerationMethod == RegenerationMethodCode.Planting)
			{
				// Larch is grouped with pine, and any planted species not listed here counts as
				// deciduous.
				if (speciesToPlant == SpeciesGroupCode.Pine || speciesToPlant == SpeciesGroupCode.Larch) return RegenerationType.PinePlantation;
				if (speciesToPlant == SpeciesGroupCode.Contorta) return RegenerationType.ContortaPlantation;
				if (speciesToPlant == SpeciesGroupCode.Spruce) return RegenerationType.SprucePlantation;
				return RegenerationType.DeciduousPlantation;
			}
			if (regenerationMethod == RegenerationMethodCode.Sowing)
			{
				return RegenerationType.Sown;
			}
			if (regenerationMethod == RegenerationMethodCode.Extensive)
			{
				return RegenerationType.Extensive;
			}
			// Any method other than planting, sowing or extensive counts as natural regeneration.
			return RegenerationType.NaturalRegeneration;
		}

		// ================================================================================
		public static TreatmentType GetTreatmentType(RegenerationMethodCode regenerationMethod)
		{
			switch (regenerationMethod)
			{
				case RegenerationMethodCode.Planting:
					return TreatmentType.Planting;
				case RegenerationMethodCode.Sowing:
					return TreatmentType.Sowing;
				// Extensive and every other method except planting and sowing map to the natural
				// regeneration treatment type, while GetRegenerationType keeps Extensive separate.
				default:
					return TreatmentType.NaturalRegeneration;
			}
		}
		#endregion

		#region =========   Private implementations   ===========================
		//=================================================================================================
		readonly TreatmentUnit _treatmentUnit;
		readonly SpeciesGroupCode _speciesToPlant;
		double _siteIndexPine;
		double _siteIndexSpruce;
		#endregion
	}

	// ================================================================================
	public class ActivationYoungStand
	{
		/// <summary>
		/// meanHeight is stored as given; AdjustAgeToPeriodTimePoint passes -1 for it.
		/// </summary>
		public ActivationYoungStand(int activationPeriod, double meanHeight, double age, double plantAge, double nbYearsToActivation)
		{
			_activationPeriod = activationPeriod;
			_meanHeightMainSpecies = meanHeight;
			_meanAgeMainSpecies = age;
			_plantAge = plantAge;
			_nbYearsToActivation = nbYearsToActivation;
		}

		// ================================================================================
		public int ActivationPeriod
		{
			get { return _activationPeriod; }
			// The setter moves activation without touching age or waiting years, unlike
			// PostPone5years.
			set { _activationPeriod = value; }
		}

		// ================================================================================
		public double MeanHeightMainSpecies
		{ get { return _meanHeightMainSpecies; } }

		// ================================================================================
		public double MeanAgeMainSpecies
		{
			// YearsAfterPlantation is derived from this value, so setting it also changes that
			// result.
			get { return _meanAgeMainSpecies; }
			set { _meanAgeMainSpecies = value; }
		}

		// ================================================================================
		public double YearsAfterPlantation
		{ get { return _meanAgeMainSpecies - _plantAge; } }

		// ================================================================================
		public double NbYearsToActivation
		{ get { return _nbYearsToActivation; } }

		// ================================================================================
		public void PostPone5years()
		{
			// Moves activation one period later and adds five years to both the waiting time and
			// the mean age, so here one period counts as five years.
			_activationPeriod += 1;
			_nbYearsToActivation += 5;
			_meanAgeMainSpecies += 5;
		}


		//=================================================================================================
		double _plantAge;
		double _nbYearsToActivation;
		int _activationPeriod;
		double _meanHeightMainSpecies;
		double _meanAgeMainSpecies;
	}
}
