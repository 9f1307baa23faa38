/*
 * Plans a period's cleanings. Units eligible for treatment are tested against the cleaning
 * constraints, scored by GetPriority and sorted. Execute then cleans them in that order until the
 * area cap from getMaxCleaningArea is reached or every class has been tried. A randomly skipped
 * class is revisited on a later round of the list, and a class that would overrun the cap is
 * cleaned only with a probability equal to the share that still fits. A summary goes to Pane and
 * the factors are cleared. ExecutePredefinedCleaning cleans a single unit with no cap or priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class CleaningPlanner : PlannerBase
    {
        private readonly List<double> _periodLength;
        /// <summary>
        /// Treatment model settings taken from the engine, which supply the stem, height and plot
        /// thresholds for the constraint check.
        /// </summary>
        private TreatmentModelControlTable _treatmentModelControlTable;

        public CleaningPlanner(SimulationControlTable configuration,TreatmentUnitEngine treatmentUnitEngine,
                                 bool verboseOutput, Random random, List<double> periodLength)
			: base(configuration,treatmentUnitEngine,verboseOutput, random)
		{
			_periodLength = periodLength;
            _treatmentModelControlTable = treatmentUnitEngine.Configuration;
		}

        //IMPORTANT: This method will override prioritizing factors from last period!
        public TreatmentClassCollection Prioritize(IEnumerable<TreatmentClass> aTClassCollection)
        {
            var tCollection = new TreatmentClassCollection();
            foreach (var aTClass in aTClassCollection)
            {
                // Every class gets its status stored, including those that are not added to the
                // result.
                var cleaningApplicabilityStatus = checkConstraints(aTClass);
                aTClass.CleaningApplicabilityStatus = cleaningApplicabilityStatus;

                if ((cleaningApplicabilityStatus & CleaningGuideStatus.OK) > 0 && (cleaningApplicabilityStatus & CleaningGuideStatus.NotEnoughPlots) == 0)
                {
                    var tu = aTClass.TreatmentUnit;

                    if (tu.IsReservedForIntensiveFertilization())
                    {
                        // Units reserved for intensive fertilization get the largest possible
                        // factor and skip the stem test below.
                        aTClass.PrioritizingFactor = double.MaxValue;
                        tCollection.Add(aTClass);
                        continue;
                    }
                    double recStem = TreatmentUnitEngine.GetRecStem(tu);
                    aTClass.PrioritizingFactor = GetPriority(aTClass.ArithmeticMeanHeight, 
                        tu.Before.NoOfStemsSaplings, recStem,tu.Before.SiteIndex, 
                        aTClass.GetDeciduousProportionExclOverstorey());

                    // Only units with more sapling stems than recommended are kept; the rest get
                    // NotEnoughStems but keep the factor just computed.
                    if (tu.Before.NoOfStemsSaplings > recStem)
                        tCollection.Add(aTClass);
                    else // if nr_i <= n_min 
                        aTClass.CleaningApplicabilityStatus = CleaningGuideStatus.NotEnoughStems;
                }
            }
            //Order collection by PrioritizingFactor
            tCollection.SortByPriority();                        
            return tCollection;
        }

        public double GetPriority(double arithmeticMeanHeight, double stems, double recStems, 
            double siteIndex, double deciduousProportion)
        {
            // Stem ratio plus weighted site index, mean height and deciduous proportion: with
            // coefficients 0.015, -0.05 and 0.15, 6000 stems against 2000 recommended, site index
            // 24, height 3 and a deciduous proportion of 0.4 give 3 + 0.36 - 0.15 + 0.06 = 3.27.
            return (stems / recStems) + Configuration.CleaningPriority.Alfa * siteIndex + 
                Configuration.CleaningPriority.Beta * arithmeticMeanHeight + Configuration.CleaningPriority.Gamma * deciduousProportion;
        }

        private CleaningGuideStatus checkConstraints(TreatmentClass aTClass)
        {
            var theUnit = aTClass.TreatmentUnit;
            //Skip if non-productive area
            if (theUnit.TreatmentUnitType == TreatmentUnitType.NonProductive)
                return CleaningGuideStatus.ConstraintApplicability;

            // Any treatment already recorded on the class rules cleaning out.
            if (aTClass.ExecutedTreatment != 0)
                return CleaningGuideStatus.AnotherTreatmentAlreadyApplied;

            //Get recstems dependent on management system.
            double recStem = TreatmentUnitEngine.GetRecStem(theUnit);

            return CleaningSimulator.GetCleaningApplicabilityStatus(theUnit,
                recStem,
                _treatmentModelControlTable.MinStemsCleaned,
                _treatmentModelControlTable.MeanHeightCleaning,
                _treatmentModelControlTable.MinPropThinnablePlots);
        }

        //Get the total area that can be cleaned in this period
        private double getMaxCleaningArea(TreatmentClassCollection aTClassCollection, int currentPeriod)
        {
            //Check max cleanings/period
            if (currentPeriod < Configuration.CleaningArea.MaxAnnualArea.Count)
            {
                // A positive annual maximum for the period wins, so 50 ha a year over a 5-year
                // period caps cleaning at 250 ha; a missing or non-positive entry falls through to
                // the proportional cap.
                var maxArea = Configuration.CleaningArea.MaxAnnualArea[currentPeriod];
                if (maxArea > 0)
                    return maxArea * _periodLength[currentPeriod];
            }
            // Proportion of the total area of the collection passed in, which Execute passes as
            // the prioritized classes only, scaled by period length over 5: a proportion of 0.02
            // of 10000 ha over a 10-year period gives 200 × 2 = 400 ha; _periodLength needs an
            // entry for currentPeriod.
            var regionArea = Configuration.CleaningArea.MaxProportion * aTClassCollection.TotalArea;
            return (_periodLength[currentPeriod] / 5.0) * regionArea;
        }

        public override void Execute(TreatmentClassCollection aTClassCollection)
        {
            var sBuilder = new StringBuilder(); //For console, whole method console, main part should be in sBuilder
            var sBuilder2 = new StringBuilder(); //For console, treatmentunits found to be cleaned
            double count = 0;
            double cumulCleaningArea = 0;
            //Execute treatment for this class
            var prioritizedTreatmentClasses = Prioritize(aTClassCollection.Where(t => t.TreatmentUnit.IsEligibleForTreatments()));
            // With nothing to clean, the method returns before any output or clearing of factors.
            if (prioritizedTreatmentClasses.Count <= 0)
                return;

            //If all treatmentunits are clearfelled there will be no rows in the prioritizedTreatmentUnit, find one unit that exists
            var currentPeriod = aTClassCollection[0].CurrentPeriod;

            var maxCleaningArea = getMaxCleaningArea(prioritizedTreatmentClasses, currentPeriod);

            var probabilityToSkip = GetProbabilityToSkipTreatment();
            var noOfPriorityClasses = prioritizedTreatmentClasses.Count;
            var isClassTreated = new bool[noOfPriorityClasses];
            var numberOfUntreatedClasses = noOfPriorityClasses;            
            var priorityIndex = -1;
            //Loop and clean until there is reached the area limit or no treatmentunits are eligible for thinning.
            while (cumulCleaningArea < maxCleaningArea && numberOfUntreatedClasses > 0)
            {
                // The index wraps to 0 so that classes passed over by the random skip are tried
                // again on the next round; the loop ends only when the cap is reached or every
                // class has been marked.
                priorityIndex += 1;
                if (priorityIndex >= noOfPriorityClasses)
                    priorityIndex = 0;
                if (isClassTreated[priorityIndex])
                    continue;

                var aTClass = prioritizedTreatmentClasses[priorityIndex];
                var tu = aTClass.TreatmentUnit;
                // A skipped class is not marked, so it stays in the rotation.
                if(Random.NextDouble() < probabilityToSkip)
                    continue;

                // Marked before the share draw and before cleaning, so a class lost to the draw,
                // or one whose cleaning fails, is not tried again.
                isClassTreated[priorityIndex] = true;
                numberOfUntreatedClasses -= 1;
                double area = tu.AdjustedAreaFactor;
                if (cumulCleaningArea + area > maxCleaningArea)
                {
                    // Fraction of the unit that still fits under the cap, used as the chance of
                    // cleaning it anyway: a cap of 100, 95 already cleaned and a 10 ha unit give a
                    // share of 0.5, and a cleaning brings the total to 105.
                    var share = (maxCleaningArea - cumulCleaningArea) / area;
                    if (Random.NextDouble() > share)
                        continue;
                }

                //Do cleaning
                var treatmentSucceeded = tu.IsReservedForIntensiveFertilization()
                    ? TreatmentUnitEngine.CleanForIntensiveFertilization(tu, Configuration.RecStemsAfterCleaningIntensiveFertilization, 0)
                    : TreatmentUnitEngine.Clean(tu, TreatmentUnitEngine.GetRecStem(tu), 0);

                // Reserved units are cleaned down to RecStemsAfterCleaningIntensiveFertilization
                // and others to the engine's recommended stems; only a successful cleaning adds
                // area, the Cleaning flag and the count.
                if (treatmentSucceeded)
                {
                    cumulCleaningArea += tu.AdjustedAreaFactor;
                    aTClass.ExecutedTreatment = aTClass.ExecutedTreatment | TreatmentType.Cleaning;
                    //set the treatmentunits on which cleaning were performed
                    SetPriorityOnExecutedTreatment(TreatmentType.Cleaning, tu, aTClass.PrioritizingFactor);
                    count++;
                    if (VerboseOutput)
                        sBuilder2.AppendFormat("\t\t{0}", tu.Description).AppendLine();
                }
            }

            sBuilder.AppendLine("CLEANING ------------------");
            sBuilder.AppendFormat("Number of cleaned treatmentunits : {0}", count).AppendLine();
            // The format rounds the area to whole hectares, with thousands separators.
            sBuilder.AppendLine(string.Format("Cleaning area (ha) : {0:#,##0.}", cumulCleaningArea));
            if (VerboseOutput)
            {
                sBuilder.AppendLine("\tPrioritized treatmentunits (highest priority first): ");
                sBuilder.AppendLine("\t\tTreatmentUnit\tPriority factor\tArithmetic mean height\tCleaning Applicable?");

                foreach (var aTClass in prioritizedTreatmentClasses)
                {
                    sBuilder.AppendFormat("\t\t{0}\t{1}\t{2}\t{3}",
                        aTClass.TreatmentUnit.Description,
                        aTClass.PrioritizingFactor,
                        aTClass.ArithmeticMeanHeight,
                        aTClass.CleaningApplicabilityStatus)
                        .AppendLine();
                }

                sBuilder.AppendLine("\tCleaned treatmentunits : ");
                sBuilder.AppendLine(sBuilder2.ToString());
            }
            Pane.Activate();
            Pane.OutputString(sBuilder.ToString());

            // Runs after SetPriorityOnExecutedTreatment has received each cleaned class's factor,
            // and it clears only the prioritized classes.
            prioritizedTreatmentClasses.ClearPrioritizingFactors();
        }

        internal static void ExecutePredefinedCleaning(TreatmentUnit treatmentUnit, TreatmentUnitEngine treatmentUnitEngine)
        {
            // Being static, it reads the simulation settings from the engine's control table store
            // instead of from a Configuration property.
            var simControl = (SimulationControlTable) treatmentUnitEngine.ISetting.GetControlTable(typeof (SimulationControlTable),true);
            // Picks the target stems the same way as Execute, but the result is not checked and no
            // area cap, priority or ExecutedTreatment flag is involved.
            if (treatmentUnit.IsReservedForIntensiveFertilization())
            {
                treatmentUnitEngine.CleanForIntensiveFertilization(treatmentUnit, 
                    simControl.RecStemsAfterCleaningIntensiveFertilization, 0);
                return;
            }
            //if treatment unt is not reserved
            treatmentUnitEngine.Clean(treatmentUnit, treatmentUnitEngine.GetRecStem(treatmentUnit), 0);
        }
    }
}
