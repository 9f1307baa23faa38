using System;
using System.ComponentModel;

using Teldevex.Heureka.DomainLayer.ProductionModel.DamageRisks;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.ProductionModel.Mortality;

using Teldevex.Heureka.BaseLayer;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	/// <summary>
	/// Calculates damage risk data.
	/// </summary>
	/// <history date="2014-04-07">Initial version.</history>
	[TreatmentUnitResult(false, "Disturbance Risk", IncludeInInitialState = true, IncludeAfterInAllApplications = true)]
	public class DamageRiskData : ICloneable
	{
		/// <summary>
		/// Storm damage risk
		/// </summary>
		/// <history date="2017-01-05">Initial version.</history>
		[Description("Storm Index with proxies for exposure")]
		[DisplayName("Storm Index With Exposure")]
		[Browsable(false)]
		[NumberOfDecimals(5)]
		public double StormIndexExposure { get; set; }

		/// <summary>
		/// Storm damage risk
		/// </summary>
		/// <history date="2017-01-05">Initial version.</history>
		[Description("Storm index according to Lagergren et al 2021")]
		[DisplayName("Storm index (Lagergren)")]
		[Browsable(true)]
		[NumberOfDecimals(5)]
		public double StormIndexNoExposure { get; set; }

		/// <summary>
		/// Storm damage risk
		/// </summary>
		/// <history date="2017-01-05">Initial version.</history>
		[Description("Storm index according to Valinger et al 2006")]
		[DisplayName("Storm index (Valinger)")]
		[Browsable(true)]
		[NumberOfDecimals(5)]
		public double StormIndex2 { get; set; }

		/// <summary>
		/// Bark beetle damage risk (for spruce)
		/// </summary>
		/// <history date="2017-01-05">Initial version.</history>
		[Description("Risk Index for Spruce Bark Beetle Damage ")]
		[DisplayName("Spruce Bark Beetle Index")]
		[Browsable(true)]
		[NumberOfDecimals(3)]
		public double SpruceBarkBeetle { get; set; }
		
		/// <summary>
		/// Mortality due to root rot
		/// </summary>
		/// <history date="2018-12-06">Initial version.</history>
		[Unit("trees/ha")]
		[Description("Predicted number of stems affected by root rot")]
		[DisplayName("Root Rot Stems")]
		[Browsable(true)]
		public double RootRotStems { get; private set; }

		/// <summary>
		/// Mortality due to root rot
		/// </summary>
		/// <history date="2018-12-06">Initial version.</history>
		[Unit("m2/ha")]
		[Description("Basal area of trees predicted having root rot")]
		[DisplayName("Root Rot Potential Basal Area")]
		[Browsable(true)]
		public double RootRotBasalArea { get; private set; }

		/// <summary>
		/// Mortality due to root rot
		/// </summary>
		/// <history date="2018-12-06">Initial version.</history>
		[Unit("m3/ha")]
		[Description("Volume of trees predicted having root rot (not same as rotten volume!) ")]
		[DisplayName("Root Rot Potential Volume")]
		public double RootRotPotentialVolume { get; private set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="treatmentUnit">Treatment unit to calculate for.</param>
		/// <param name="period">Period to calculate for.</param>
		/// <param name="before">True if should calculate for before treatment, false if should do it for after.</param>
		/// <history date="2014-04-07">Initial version.</history>
		public DamageRiskData(TreatmentUnit treatmentUnit, int period, bool before)
		{
			double weighted = 0;  // sum stem_sensitivity * ba_num * pu_weight
			double denom = 0;     // sum ba_num * pu_weight

			var sensitivities = StormLagergren.CalculateTotalSensitivityIndexWithoutExposure(treatmentUnit, period, before);

			foreach (PredictionUnit pu in treatmentUnit.PredictionUnits)
			{
				double puW = pu.Weight * pu.TreeExpansionFactor;
				bool foundPuSensitivities = false;
				// Prediction units absent from the sensitivity map add nothing to either sum.
				foundPuSensitivities |= sensitivities.TryGetValue(pu.PredictionUnitGuid, out var puSensitivies);

				if (foundPuSensitivities)
				{
					foreach (Tree stem in pu.Trees)
					{
						// Before treatment uses all stems; after treatment uses only the residual
						// stems of the same period.
						var ba_num = puW * stem.BasalAreaArray[period] * (before ? stem.StemsArray[period] : stem.StemsResidualArray[period]);
						// Trees without a sensitivity entry are left out of both sums, so they do
						// not pull the mean toward zero.
						if (puSensitivies.TryGetValue(stem.TreeGuid, out var st_sens))
						{
							weighted += st_sens * ba_num;
							denom += ba_num;
						}
					}
				}
			}
			// When no tree has a sensitivity or all weighted basal area is zero,
			// StormIndexNoExposure keeps its default of 0 rather than dividing by zero.
			if (denom > 0)
			{
				// Basal-area-weighted mean. Sensitivities 0.2 and 0.6 with ba_num 1 and 3 give
				// (0.2 + 1.8) / 4 = 0.5.
				this.StormIndexNoExposure = weighted / denom;
			}

			// This call takes no before/after flag, so both states get the same value.
			this.StormIndex2 = StormLagergren.PriorityFunctionWindThrowRisk(treatmentUnit, period);
			this.SpruceBarkBeetle = SpruceBarkBeetleDamageRiskCalculator.CalculateDamageRiskIndex(treatmentUnit, period, before);
			calculateRootRot(treatmentUnit, period, before);

		}

		private void calculateRootRot(TreatmentUnit treatmentUnit, int period, bool before)
		{
			foreach (PredictionUnit pu in treatmentUnit.PredictionUnits)
			{
				RootRotRisk rootRotRisk = new RootRotRisk(pu, period, before);
				// Root rot totals are weighted by pu.Weight only, without TreeExpansionFactor.
				// They add onto the properties, so this must run only once per instance.
				this.RootRotStems += pu.Weight * rootRotRisk.StemsWithRootRot;
				this.RootRotBasalArea += pu.Weight * rootRotRisk.BasalAreaWithRootRot / 10000;
				this.RootRotPotentialVolume += pu.Weight * rootRotRisk.VolumeWithRootRot / 1000;
			}
		}



		/// <summary>
		/// Gets a copy of this object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
		/// <history date="2014-04-10">Initial version.</history>
		public DamageRiskData Clone()
		{
			// Every field is a double, so the memberwise copy shares no state with the original.
			return (DamageRiskData)this.MemberwiseClone();
		}

		#region ICloneable Members

		/// <summary>
		/// Gets a copy of this object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
		/// <history date="2014-04-10">Initial version.</history>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion
	}
}
