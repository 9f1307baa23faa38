/*
 * Plans the thinning for one period within a volume target. SetHarvestVolumeTarget must run before
 * Execute, because Execute reads TotalThinningVolumeTarget. Execute first counts volume already
 * taken by storm-triggered thinnings and checkerboard children, and may run enforced thinning. It
 * then filters and ranks the eligible treatment classes with prioritize and thins them in rank
 * order until the target is met, skipping some at random and accepting a final overshooting unit
 * only with a set probability. The static helpers build a ThinningSpecification from a cloned
 * thinning configuration and call the engine's Thin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{	
	public class ThinningPlanner : PlannerBase
	{
		/// <summary>
		/// Harvest volume ceiling that Execute thins towards, set by SetHarvestVolumeTarget.
		/// </summary>
		public double TotalThinningVolumeTarget { get; set; }
		/// <summary>
		/// Null until Execute has run, then the volume counted during that run.
		/// </summary>
		public double? TotalThinningVolumeActual { get; set; }		
		readonly bool _extractForestFuel;
		readonly bool _enforceThinning;

		/// <summary>
		/// Passed on to PlanForHarvestResidue after thinning.
		/// </summary>
		private readonly double _minSpruce;
		
		private readonly TreatmentModelControlTable _treatmentModelControlTable;

		/// <summary>
		/// Share of total production volume that a rule-derived target may not exceed.
		/// </summary>
		private readonly double _maxThinningVolumeProportion;
		
		public ThinningPlanner(
			SimulationControlTable configuration, 
			TreatmentUnitEngine treatmentUnitEngine,
			bool verboseOutput, 
			Random random,
			double minSpruce) 
			: base (configuration, treatmentUnitEngine, verboseOutput, random)
		{ 
			_extractForestFuel = configuration.Thinning;
			_enforceThinning = configuration.EnforceThinning;
			_minSpruce = minSpruce;
			_treatmentModelControlTable = treatmentUnitEngine.Configuration;
			_maxThinningVolumeProportion = configuration.ThinningProportion;
		}

		/// <summary>
		/// Expected thinning volume over all classes, each class's normal-production thinning
		/// volume scaled by its unit's adjusted area factor.
		/// </summary>
		public double TotalThinningVolumeFromRule(TreatmentClassCollection tClassCollection)
		{
			return tClassCollection.Sum(tc => tc.ThinningVolumeNormalProduction * tc.TreatmentUnit.AdjustedAreaFactor);
		}

		/// <summary>
		/// A non-null, non-negative user value is used as it is and is never capped. Without one,
		/// the rule volume is used and capped. Example: rule 5000, proportion 0.3, production 10000
		/// gives a target of 3000. A negative user value also falls back to the rule volume, but
		/// the cap is skipped because it only applies when the user value is null.
		/// </summary>
		public void SetHarvestVolumeTarget(TreatmentClassCollection aTClassCollection, double? userDefinedHarvestVolumeTarget, double totalProductionVolume)
		{
			TotalThinningVolumeTarget = (userDefinedHarvestVolumeTarget != null && 
			                             !(userDefinedHarvestVolumeTarget < 0)) ? 
				userDefinedHarvestVolumeTarget.Value : TotalThinningVolumeFromRule(aTClassCollection);

			if (userDefinedHarvestVolumeTarget == null &&
			    TotalThinningVolumeTarget > _maxThinningVolumeProportion * totalProductionVolume)
			{
				TotalThinningVolumeTarget = _maxThinningVolumeProportion * totalProductionVolume;
			}
		}

		/// <summary>
		/// Keeps only classes that pass checkConstraints and have a dominant height above 7. For
		/// each one it sets PrioritizingFactor and ThinningGrade and returns the kept classes
		/// sorted by priority. The guide is set for every class before the test, because the grade
		/// and priority read its min and target values.
		/// </summary>
		public TreatmentClassCollection prioritize(IEnumerable<TreatmentClass> aTClassCollection, IThinningGuide thinGuide)
		{
			var tClassCollection = new TreatmentClassCollection();

			foreach (var tclass in aTClassCollection)
			{
				var tUnit = tclass.TreatmentUnit;
				double domheight = tUnit.Before.DominantHeight;

				thinGuide.SetThinningGuide(tclass.TreatmentUnit, tUnit.Before.DominantHeight);
				if (checkConstraints(tclass) && domheight > 7)
				{
					// Before PriorityFunctionPeriods the precalculated thinning priority is used;
					// from that period on the priority is computed with GetPriority.
					tclass.PrioritizingFactor = tclass.CurrentPeriod < Configuration.PriorityFunctionPeriods ? 
						tclass.PrecalculatedPriorities.Thinning : GetPriority(tUnit : tclass.TreatmentUnit, thinnTemplate : thinGuide, dominantHeight : domheight);

					tclass.ThinningGrade = ThinningGradeFunction.GetThinningGrade(Configuration, tUnit.Before.BasalAreaExclOverstorey,
						thinGuide.MinValueBeforeThinning, thinGuide.TargetValueAfterThinning, tclass.RelativeAge, domheight);

					tClassCollection.Add(tclass);
				}
			}

			tClassCollection.SortByPriority();
			return tClassCollection;
		}

		/// <summary>
		/// The score is the sum of the relative basal area from GetRGD, Alfa times dominant height,
		/// Beta times site index, and the broadleaf share times a Gamma weight. Example: conifers
		/// 15 of 20 m² gives a broadleaf share of 0.25.
		/// </summary>
		public double GetPriority(TreatmentUnit tUnit, IThinningGuide thinnTemplate, double dominantHeight)
		{
			double Sectindex = tUnit.Before.SiteIndex;
			var bf = tUnit.Before;
			
			double HTlall = SpeciesCodeConverter.Conifers.Sum(sp => bf.SpeciesBasalAreaExclOverstorey[sp]);
			double Total = bf.BasalAreaExclOverstorey;
			// This is the broadleaf share of basal area excluding overstorey. The guard tests
			// the same basal area excluding overstorey that is used as the divisor.
			double tmp_tallandel = Total > Double.Epsilon ? 1.0 - HTlall/Total : 0;
	                 
            //Choose weight for deciduous proportion
            double DeciduousProportionWeight = tmp_tallandel < Configuration.ThinningPriority.DeciduousLimit ? Configuration.ThinningPriority.Gamma2 : Configuration.ThinningPriority.Gamma1;
            return     (GetRGD(tUnit.Before.BasalAreaExclOverstorey, thinnTemplate.MinValueBeforeThinning, thinnTemplate.TargetValueAfterThinning))
					 +Configuration.ThinningPriority.Alfa*dominantHeight
					 +Configuration.ThinningPriority.Beta*Sectindex
					 +tmp_tallandel*DeciduousProportionWeight;
		}
		/// <summary>
		/// Position of the current basal area gf between the target after thinning gr and the
		/// minimum before thinning gm. Example: gf 25, gm 30, gr 20 gives (25-20)/(30-20) = 0.5.
		/// When gm equals gr the division yields infinity or NaN.
		/// </summary>
		public static double GetRGD(double gf, double gm, double gr)
		{
			return (gf - gr) / (gm - gr);
		}

		/// <summary>
		/// Rejects units under external control, classes that already have a treatment or a
		/// windthrow treatment this period, and units whose last final felling was fewer than
		/// MinIntervalTreatment years ago. When the species threshold is enabled, it also rejects
		/// units whose species group share of volume is below MinProportion.
		/// </summary>
		bool checkConstraints(TreatmentClass aTClass)
		{
			var tUnit = aTClass.TreatmentUnit;

			// these are sorted in an order supposed to speed up performance
			if (tUnit.TreatmentUnitType == TreatmentUnitType.ExternalControl) return false;
			if (aTClass.ExecutedTreatment != TreatmentType.None) return false;
			if (aTClass.WindThrownTreatment != WindThrowTreatment.NoWindThrow) return false;

			var timeSinceClearcut = aTClass.TreatmentUnit.Treatments
				.GetYearsSinceLastTreatment(TreatmentType.FinalFelling);
			if (timeSinceClearcut != null && timeSinceClearcut < Configuration.MinIntervalTreatment) return false;
			
			if (_treatmentModelControlTable.ThinningSpeciesProportionThreshold.EnableThreshold)
			{
				var beforeTreatmentForestData = aTClass.TreatmentUnit.GetBefore(aTClass.TreatmentUnit.CurrentPeriod);

				// A unit with zero volume skips the share test and passes.
				if (beforeTreatmentForestData.Volume > 0)
				{
					double propOfSpecCompGroup =
						beforeTreatmentForestData.SpeciesVolume[
							_treatmentModelControlTable.ThinningSpeciesProportionThreshold.SpeciesGroup] /
						beforeTreatmentForestData.Volume;

					if (propOfSpecCompGroup <
					    _treatmentModelControlTable.ThinningSpeciesProportionThreshold.MinProportion)
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// True when no thinning has been recorded for the unit; the period argument is not read.
		/// </summary>
		static bool isFirstThinning(TreatmentUnit tUnit, int currentPeriod)
		{
			return tUnit.Treatments.Occurences(TreatmentType.Thinning, TreatmentType.None) == 0;
		}

		/// <summary>
		/// The list holds every unit thinned this run, enforced or prioritized. It prevents a
		/// second thinning of the same unit and feeds residue planning and output.
		/// </summary>
		public override void Execute(TreatmentClassCollection aTClassCollection)
		{
			var sbTreated = new StringBuilder();
			var list = new List<TreatmentUnit>();
			double treatedVolumeAllTunits = 0;

            RegVisTreatmentModelControlTable tmCT = TreatmentModelControlTable;

			// With the wind model on, storm-triggered thinnings add only the share not left as
			// dead wood. Example: dead wood proportion 0.3 counts 70% of their harvest volume.
			// Checkerboard children always add their full thinning volume.
			if (tmCT.UseWindDamageModel && tmCT.DeadWoodProportionAfterStorm < 1.0)
			{
				foreach (var tc in aTClassCollection)
				{
					if (tc.WindThrownTreatment == WindThrowTreatment.Thinning)
					{
						var proportion = Math.Max(0, 1 - tmCT.DeadWoodProportionAfterStorm);
						treatedVolumeAllTunits +=
							GetHarvestVolume(tc.TreatmentUnit, TreatmentType.Thinning) * proportion;
                    }

					else if (tc.TreatmentUnit.CheckerboardChild)
					{
						treatedVolumeAllTunits += GetHarvestVolume(tc.TreatmentUnit, TreatmentType.Thinning);
					}
                }
            }

            else
			{
				foreach (var tc in aTClassCollection)
				{		
					if (tc.TreatmentUnit.CheckerboardChild)
					{
						treatedVolumeAllTunits += GetHarvestVolume(tc.TreatmentUnit, TreatmentType.Thinning);
					}
				}
			}
			
            var thinGuide = TreatmentUnitEngine.GetThinningGuide();

			// The priority-function mode is decided from the first class's period alone. In that
			// mode enforced thinning is skipped and every unit counts as permitted by the guide.
			bool usePriorityFunction = aTClassCollection.Count > 0 &&
				aTClassCollection[0].CurrentPeriod < Configuration.PriorityFunctionPeriods;
			if (_enforceThinning && !usePriorityFunction)
			{
				var enforcedThinning = new EnforcedThinning(Configuration, this.TreatmentUnitEngine);
				list = enforcedThinning.ApplyThinning(aTClassCollection, TotalThinningVolumeTarget,
					ref treatedVolumeAllTunits, VerboseOutput, sbTreated);
			}
			
			var currentCollection = prioritize(aTClassCollection.Where(t => t.TreatmentUnit.IsEligibleForTreatments()), thinGuide);
			foreach (var tc in currentCollection)
			{
				SetCalculatedPriority(TreatmentType.Thinning, tc.TreatmentUnit, tc.PrioritizingFactor);
			}
			double probabilityToSkipTreatment = GetProbabilityToSkipTreatment();
			int numOfPrioritizedTreatments = currentCollection.Count;

			// Status text per prioritized unit for the verbose table; entries never reached stay
			// null and print empty.
			var sbTreatInfo = new List<string>(new string[numOfPrioritizedTreatments]);
			// The list is walked circularly. checkedTimes marks visited entries and count holds
			// how many remain unvisited. A skipped unit is unmarked and counted again, so a later
			// pass revisits it. The loop ends when the target is met, every entry has been
			// handled, or max is set after one overshoot attempt.
			var checkedTimes = new bool[numOfPrioritizedTreatments];
			int count = numOfPrioritizedTreatments;
			int i = -1;
			bool max = false;

			while (treatedVolumeAllTunits < TotalThinningVolumeTarget && count > 0 && !max)
			{
				i++;
				if (i >= numOfPrioritizedTreatments)
					i = 0;

				if (checkedTimes[i] == false)
				{
					var tcEach = currentCollection[i];
					var tUnit = tcEach.TreatmentUnit;

					count--;
					checkedTimes[i] = true;
					if (treatedVolumeAllTunits >= TotalThinningVolumeTarget) break;

					thinGuide.SetThinningGuide(tUnit, tUnit.Before.DominantHeight);
					var sThinningPermission = usePriorityFunction ? ThinningGuideStatus.OK
						: thinGuide.IsThinningApplicable(false, null, tcEach.RelativeAge);
					sbTreatInfo[i] = sThinningPermission.ToString();

					if (list.Contains(tUnit))
					{
						sbTreatInfo[i] += " Thinned";
					}
					else if (Random.NextDouble() < probabilityToSkipTreatment)
					{
						checkedTimes[i] = false;
						count++;
						sbTreatInfo[i] += " Skipped";
					}
					else
					{
						// A unit with a thinning grade of zero is not thinned, though it is still
						// counted as handled.
						if (tcEach.ThinningGrade <= Double.Epsilon)
						{
							sbTreatInfo[i] += " Thin. grade 0";
						}

						else
						{
							bool executeThinning = sThinningPermission == ThinningGuideStatus.OK;
							if (!executeThinning && tUnit.CurrentPeriod < Configuration.PriorityFunctionPeriods)
							{
								//the extra information we get here is the fact that the thinning was executed due to the plan_before_period setting
								sbTreatInfo[i] += " Berg priofunk";
								executeThinning = true;
							}

							if (executeThinning)
							{
								// Estimated volume from this unit: area factor times volume before
								// treatment times thinning grade.
								double potentialExtraAccTreatedVolume  = tUnit.AdjustedAreaFactor * tUnit.Before.Volume * tcEach.ThinningGrade;
								
								if (treatedVolumeAllTunits + potentialExtraAccTreatedVolume > TotalThinningVolumeTarget)
								{
									// Once max is set the loop ends after this step, so at most
									// one unit is allowed to push the total over the target.
									max = true;
									if (potentialExtraAccTreatedVolume <= 0)
										continue;
									// sRelation1 is the room left under the target and sRelation2
									// the overshoot. The unit is thinned with probability room
									// divided by estimated volume, and only when the room exceeds
									// the overshoot; otherwise -1 makes it always skipped.
									// Example: target 1000, treated 900, estimate 150 gives room
									// 100, overshoot 50 and probability 0.667.
									double sRelation1 = TotalThinningVolumeTarget - treatedVolumeAllTunits;
									double sRelation2 = treatedVolumeAllTunits + potentialExtraAccTreatedVolume -
									                    TotalThinningVolumeTarget;
									double sBackProb = sRelation1 > sRelation2
										? sRelation1 / potentialExtraAccTreatedVolume : -1;

									if (sBackProb < Random.NextDouble())
										continue;
								}

								if (ExecuteThinning(tcEach, this.TreatmentUnitEngine, _extractForestFuel,
									ref treatedVolumeAllTunits, VerboseOutput, sbTreated, false))
								{
									list.Add(tcEach.TreatmentUnit);
									SetPriorityOnExecutedTreatment(TreatmentType.Thinning, tUnit, tcEach.PrioritizingFactor);
								}
							}
						}
					}
				}
			}

            TotalThinningVolumeActual = treatedVolumeAllTunits;

            // Residue extraction is planned once for all thinned units, after the thinning loop.
            if (list.Count > 0 && _extractForestFuel)
            {
                this.PlanForHarvestResidue(list, TreatmentType.Thinning, this._minSpruce,
					Configuration.AreaExtentForestFuel);
			}
			if (aTClassCollection.Count > 0)
				writeToOutputWindow(sbTreated, currentCollection, list, treatedVolumeAllTunits, sbTreatInfo);

			// Priority factors are cleared so they do not carry over into the next period's
			// ranking.
			currentCollection.ClearPrioritizingFactors();
		}

		/// <summary>
		/// Verbose mode always prints the target, the ranked table with expected volumes and
		/// statuses, and the thinned rows. Otherwise the summary is printed only when at least one
		/// unit was thinned.
		/// </summary>
		void writeToOutputWindow(StringBuilder sbTreated, TreatmentClassCollection currentCollection, 
			List<TreatmentUnit> thinnedTUnits, double thinnedVolumeAllTunits, List<string> thinAllowedStatus)
		{
			var sb = new StringBuilder();
			sb.AppendLine("THINNING ------------------");
			sb.AppendLine(string.Format("Number of thinned treatmentunits : {0}", thinnedTUnits.Count));
			sb.AppendLine(string.Format("Thinning volume (m3sk) : {0:#,##0.}", thinnedVolumeAllTunits));
			if (VerboseOutput)
			{
				sb.AppendFormat("\tMax thinning volume : {0:#,##0.}", TotalThinningVolumeTarget).AppendLine()
					.AppendLine("\tPrioritized treatmentunits (highest priority first): ");
				for (var j = 0; j < currentCollection.Count; j++)
				{
					if (j == 0)
					{
						sb.AppendLine(
							"\t\tTreatmentUnit\tPriority factor\tExpected thin volume\tThinning intensity\tBasalAreaExclOverst\tMeanHeight\tRelative age\tThinning allowed");
					}
					var aTClass = currentCollection[j];
					// Same estimate that Execute uses when deciding the overshoot.
					var thinnedVolumeExpected = aTClass.TreatmentUnit.AdjustedAreaFactor * aTClass.TreatmentUnit.Before.Volume * aTClass.ThinningGrade;
					var currentBasalArea = aTClass.TreatmentUnit.Before.BasalAreaExclOverstorey;
					sb.AppendFormat("\t\t{0}\t{1:F4}\t{2:F0}\t{3:F3}\t{4:F1}\t{5:F1}\t{6:F3}\t{7}",
						aTClass.TreatmentUnit.Description, aTClass.PrioritizingFactor, thinnedVolumeExpected,
						aTClass.ThinningGrade, currentBasalArea, aTClass.BAMeanHeight, aTClass.RelativeAge,
						thinAllowedStatus[j]).AppendLine();
				}
				sb.AppendLine("\tThinned treatmentunits : ");
				if (sbTreated.Length > 0)
				{
					sb.AppendLine(
						"\t\tTreatmentUnit\tFirst thinning\tThinned volume\tThinned volume acc\tEnforced");
					sb.AppendLine(sbTreated.ToString());
				}
				Pane.Activate();
				Pane.OutputString(sb.ToString());
			}
			else
			{
				if (thinnedTUnits.Count > 0)
				{
					Pane.Activate();
					Pane.OutputString(sb.ToString());

				}
			}
		}

		/// <summary>
		/// All preparation for a thinning is already made.
		/// </summary>
		internal static bool ExecuteThinning(TreatmentClass aTClass,
			TreatmentUnitEngine treatmentUnitEngine,
			bool extractForestFuelDuringThinning, ref double thinnedVolumeAllTunits, bool verboseOutput,
			StringBuilder sbTreated, bool enforced)
		{
			// Storm-triggered classes get a Hugin-based specification, all others the standard
			// one.
			var tUnit = aTClass.TreatmentUnit;
			IThinningGuide guide = treatmentUnitEngine.GetThinningGuide(tUnit);

			ThinningSpecification thinningSpecification = aTClass.WindThrownTreatment == WindThrowTreatment.Thinning ?
				getStormTriggeredThinningSpecification(tUnit, aTClass.ThinningGrade, extractForestFuelDuringThinning,
					treatmentUnitEngine.Configuration, guide) : 
				getThinningSpecification(tUnit, aTClass.ThinningGrade, extractForestFuelDuringThinning,
					treatmentUnitEngine.Configuration, guide);

			//We want to control the residue extraction to be carried out after the whole area of a treatment unit has been thinned ones. :-)
			thinningSpecification.ExtractHarvestResidues = false;
			
			// Volume and bookkeeping are updated only when the engine reports that the thinning
			// took place.
			bool thinned = treatmentUnitEngine.Thin(tUnit, thinningSpecification, guide, enforced);

			if (thinned)
			{
				var thinnedVolumeThisTUnit = GetHarvestVolume(tUnit, TreatmentType.Thinning);

				thinnedVolumeAllTunits = thinnedVolumeAllTunits + thinnedVolumeThisTUnit;
				int currentPeriod = aTClass.CurrentPeriod;
				// Marks the period's result as thinned and replaces the planned grade with the
				// intensity the specification finally used.
				aTClass.SRCollection[currentPeriod].ExecutedTreatment = TreatmentType.Thinning;
				aTClass.ThinningGrade = thinningSpecification.Intensity;

				if (verboseOutput)
				{
					// Column order matches the thinned-units header in writeToOutputWindow.
					sbTreated.AppendFormat("\t\t{0}\t{1}\t{2:F0}\t{3:F0}\t{4}",
						tUnit.Description,
						isFirstThinning(tUnit, currentPeriod), thinnedVolumeThisTUnit,
						thinnedVolumeAllTunits, enforced)
						.AppendLine();
				}
			}
			return thinned;
		}

		/// <summary>
		/// Works on a clone so the shared thinning configuration is left unchanged. It turns off
		/// the thinning guide and imposes the given intensity before Update resolves the
		/// specification.
		/// </summary>
		static ThinningSpecification getThinningSpecification(TreatmentUnit tUnit, double thinningIntensity, bool extractForestFuel, 
			TreatmentModelControlTable ct, IThinningGuide guide)
		{
			var thinningSpecification = new ThinningSpecification(thinningIntensity, extractForestFuel, 0.0, 0.0);
			ThinningConfiguration other = ct.ThinningConfigurationManager.ThinningConfiguration.Clone();
			other.UseThinningGuide = false;
			other.ThinningIntensity = thinningIntensity;
			thinningSpecification.Update(other, ct.MaxThinningIntensity, ct.MinDiameterThinning, 
				guide, tUnit, ct.VaryThinningIntensity, TreatmentType.Thinning);
			return thinningSpecification;
		}

		/// <summary>
		/// Like getThinningSpecification, but switches the cloned configuration to the Hugin model
		/// and assigns zero to its thin-more selection parameters for first and later thinnings.
		/// </summary>
		static ThinningSpecification getStormTriggeredThinningSpecification(TreatmentUnit tUnit, double thinningIntensity, bool extractForestFuel,
			TreatmentModelControlTable ct, IThinningGuide guide)
		{
			var thinningSpecification = new ThinningSpecification(thinningIntensity, extractForestFuel, 0.0, 0.0);
			ThinningConfiguration conf = ct.ThinningConfigurationManager.ThinningConfiguration.Clone();
			conf.ThinningModel = ThinningModelType.Hugin;
			SelectionControlParameters con, old;
			con = old = conf.OldHuginThinningParametersFirst;
			con.ThinMoreDeciduousThanConifers = old.ThinMoreFromAboveThanFromBelow = 
				old.ThinMoreLargeWithinLarge = old.ThinMoreLargeWithinSmall = old.ThinMoreSpruceThanPine = 0;

			con = old = conf.OldHuginThinningParametersLater;
			con.ThinMoreDeciduousThanConifers = old.ThinMoreFromAboveThanFromBelow =
				old.ThinMoreLargeWithinLarge = old.ThinMoreLargeWithinSmall = old.ThinMoreSpruceThanPine = 0;
			conf.UseThinningGuide = false;
			conf.ThinningIntensity = thinningIntensity;
			thinningSpecification.Update(conf, ct.MaxThinningIntensity, ct.MinDiameterThinning,
				guide, tUnit, ct.VaryThinningIntensity, TreatmentType.Thinning);
			return thinningSpecification;
		}

		/// <summary>
		/// Thins one unit at the given intensity. When none is given, the intensity comes from the
		/// thinning grade function using total basal area, dominant height and relative age. The
		/// result of Thin is not returned, and no volume total is updated.
		/// </summary>
		internal static void ExecutePredefinedThinning(TreatmentUnit treatmentUnit, 
			TreatmentUnitEngine treatmentUnitEngine, double? thinningIntensity, bool enforced)
		{
			var configuration = (SimulationControlTable)treatmentUnitEngine.ISetting.GetControlTable(
				typeof(SimulationControlTable), true);

			double intensity;
			if (thinningIntensity != null)
			{
				intensity = thinningIntensity.Value;
			}
			else
			{
				double dominantHeight = Production.GetDominantHeight(treatmentUnit);
				var thinningGuide = treatmentUnitEngine.GetThinningGuide();
				thinningGuide.SetThinningGuide(treatmentUnit, dominantHeight);
				double relativeAge = RelativeAge.GetRelativeAge(treatmentUnit);
				intensity = ThinningGradeFunction.GetThinningGrade(configuration,
					treatmentUnit.Before.BasalArea, thinningGuide.MinValueBeforeThinning,
					thinningGuide.TargetValueAfterThinning, relativeAge, dominantHeight);
			}
			var guide = treatmentUnitEngine.GetThinningGuide(treatmentUnit);
	        var thinningSpecification = getThinningSpecification(treatmentUnit, intensity, configuration.Thinning,
		        treatmentUnitEngine.Configuration, guide);
	        treatmentUnitEngine.Thin(treatmentUnit, thinningSpecification, guide, enforced);
		}


	}
}
