/*
 * Abstract base for regional planners, which keeps the simulation configuration, treatment unit
 * engine, random source and the "Simulation" output pane for subclasses that implement Execute.
 * Its priority functions turn a treatment class's normal production and real growth into a score.
 * The priority setters write that score onto a treatment or onto the current period's before-state
 * data, then call UpdateAfter so the unit's after-state reflects it. PlanForHarvestResidue ranks
 * spruce-rich harvested units by branch plus needle biomass and marks residue and stump extraction
 * until area caps are reached. The volume helpers scale unit results by AdjustedAreaFactor.
 */
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public abstract class PlannerBase : IPlanner
    {
        private readonly TreatmentUnitEngine _treatmentUnitEngine;
        private readonly SimulationControlTable _configuration;
        private readonly bool _verboseOutput;

        #region constructor

        /// <summary>
        /// Constructor for planner goals in heureka
        /// </summary>
        /// <param name="configuration">SimulationControlTable for the regional simulation</param>
        /// <param name="treatmentUnitEngine">Engine for the treatment units</param>
        /// <param name="verboseOutput">Flag for gaining more debug output in the engine for the treatment units</param>
        /// <param name="random"></param>
        protected PlannerBase(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine, bool verboseOutput, Random random)
        {
            // Only the configuration and the engine are required; random is stored as given
            // without a check.
            if (configuration == null || treatmentUnitEngine == null)
            {
                throw new ArgumentNullException();
            }
            _treatmentUnitEngine = treatmentUnitEngine;
            _configuration = configuration;
            _verboseOutput = verboseOutput;
            Random = random;
            // The pane comes from the shared OutputWindow instance, so all planners write to the
            // same "Simulation" pane.
            _pane = OutputWindow.Instance.GetPane("Simulation");
        }
        #endregion

        #region protected Attributes

        //Property TreatmentUnitEngine
        //get _treatmentUnitEngine
        protected TreatmentUnitEngine TreatmentUnitEngine { get { return _treatmentUnitEngine; } }

        //Property _configuration
        //get _configuration
        protected SimulationControlTable Configuration { get { return _configuration; } }

        //Property TreatmentModelControlTable
        //cast _treatmentUnitEngine.Configuration to regVis
        protected RegVisTreatmentModelControlTable TreatmentModelControlTable { get { return (RegVisTreatmentModelControlTable)_treatmentUnitEngine.Configuration; } }

        //Property VerboseOutput
        //Get _verboseOutput
        protected bool VerboseOutput { get { return _verboseOutput; } }

        //Property Random
        //Get, private Set
        protected Random Random { get; private set; }

        #region Log output

        //Property Pane
        private readonly OutputWindowPane _pane;
        /// <summary>
        /// The TreatmentModelControlTable property casts the engine configuration, so it throws
        /// InvalidCastException when the engine holds any other control table type.
        /// </summary>
        protected OutputWindowPane Pane { get { return _pane; } }

        #endregion

        #endregion

        #region Priority functions

        /// <summary>
        /// Negated so that a higher relative volume growth gives a lower score.
        /// </summary>
        protected double PriorityFunctionRelativeGrowth(TreatmentClass aTClass)
        {
            return aTClass.GetRelativeVolumeGrowth() * -1.0;
        }

        /// <summary>
        /// Positive when the period's normal production exceeds the actual annual growth, e.g. 6.0
        /// - 4.5 = 1.5, meaning the stand grows below its norm.
        /// </summary>
        protected double PriorityFunctionGrowthDifference(TreatmentClass aTClass)
        {
            var storageDev = aTClass.SRCollection[aTClass.CurrentPeriod].NormalProduction;
            var realGrowth = aTClass.GetAnnualVolumeGrowth();  // m3o under bark;
            return storageDev - realGrowth;
        }

        /// <summary>
        /// Ratio form of the growth difference, e.g. 6.0 / 4.0 = 1.5; with zero real growth the
        /// double division gives infinity or NaN instead of throwing.
        /// </summary>
        protected double PriorityFunctionGrowthQuota(TreatmentClass aTClass)
        {
            var storageDev = aTClass.SRCollection[aTClass.CurrentPeriod].NormalProduction;
            var realGrowth = aTClass.GetAnnualVolumeGrowth();  // m3o under bark;
            return storageDev / realGrowth;
        }

        /// <summary>
        /// Only the first current-period treatment sharing a flag with treatmentType is changed,
        /// because of the break. The Thinning test runs first, so a type with both Thinning and
        /// FinalFelling flags sets only the thinning field.
        /// </summary>
        protected void SetPriorityOnExecutedTreatment(TreatmentType treatmentType, TreatmentUnit tu, double priorityFactor)
        {
            //Assume single treatment
            foreach (var t in tu.Treatments[tu.CurrentPeriod])
            {
                if ((t.TreatmentType & treatmentType) > 0)
                {
                    t.Priority = priorityFactor;
                    if ((treatmentType & (TreatmentType.Thinning)) > 0) //ThinningFromAbove - ThinningFromBelow
                    {
                        t.PriorityThinningRegWise = priorityFactor;
                    }
                    else if ((treatmentType & (TreatmentType.FinalFelling)) > 0)
                    {
                        t.PriorityFinalFellingRegWise = priorityFactor;
                    }
                    tu.UpdateAfter();
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the priority onto the before-state forest data of the current period rather than
        /// onto a treatment; a type with neither flag returns early and skips UpdateAfter.
        /// </summary>
        protected void SetCalculatedPriority(TreatmentType treatmentType, TreatmentUnit tu, double priorityFactor)
        {
            var tempFd = tu.GetBefore(tu.CurrentPeriod);
            if ((treatmentType & (TreatmentType.Thinning)) > 0) //ThinningFromAbove - ThinningFromBelow
            {
                tempFd.PriorityThinningRegWise = priorityFactor;
            }
            else if ((treatmentType & (TreatmentType.FinalFelling)) > 0)
            {
                tempFd.PriorityFinalFellingRegWise = priorityFactor;
            }
            else
            {
                return;
            }
            
            tu.UpdateAfter();
            
        }

        protected double GetProbabilityToSkipTreatment()
        {
            return _configuration.ProbabilitySkipPrioritizedTreatmentUnit;
        }

        /// <summary>
        /// Only units whose spruce share of basal area is above minSpruce are considered; each
        /// one's score is the summed branch and needle biomass of its valid trees across all
        /// prediction units.
        /// </summary>
        protected void PlanForHarvestResidue(List<TreatmentUnit> harvestedTUnits, TreatmentType treatmentType, double minSpruce, double maxAreaPropForestFuels)
        {
            if (harvestedTUnits.Count == 0)
            {
                return;
            }

            var dictionary = new Dictionary<TreatmentUnit, double>();

            foreach (TreatmentUnit tu in harvestedTUnits)
            {
                if (tu.Before.SpeciesBasalArea[SpeciesGroupCode.Spruce] / tu.Before.BasalArea > minSpruce)
                {
                    double branchesAndNeedles = 0.0;
                    int period = tu.CurrentPeriod;
                    foreach (var prdUnit in tu.PredictionUnits)
                    {
                        double altit = prdUnit.SiteData.Altitude;
                        foreach (Tree tree in prdUnit.Trees.Valid)
                        {
                            double age; double dgv; double hgt;
                            BiomassData.GetBiomassParameters(tree, period, out age, out dgv, out hgt);
                            branchesAndNeedles += BioMassNormalForestPetersson.BranchBiomass(tree.SpeciesGroup, age, hgt, dgv);
                            branchesAndNeedles += BioMassNormalForestPetersson.NeedleBiomass(tree.SpeciesGroup, hgt, dgv, age, altit);
                        }
                    }
                    dictionary.Add(tu, branchesAndNeedles);
                }
            }
            // Units are enumerated in descending biomass order, so the richest units are chosen
            // first for extraction.
            var sortedTUWithBranchesAndNeedles = sortDictionary(dictionary);

            double totalArea = 0;
            foreach (TreatmentUnit tuTotalArea in sortedTUWithBranchesAndNeedles.Keys)
            {
                totalArea += tuTotalArea.AdjustedAreaFactor;
            }

            double areaExtentStump = 0.0;
            // The fuel cap is an area, e.g. maxAreaPropForestFuels 0.3 over 100 units of selected
            // area allows 30.
            double amountForestFuel = maxAreaPropForestFuels * totalArea;

            if ((treatmentType & (TreatmentType.FinalFelling)) > 0)
            {
                // Stump extraction is only given an area budget for final felling; otherwise it
                // stays zero.
                areaExtentStump = _configuration.AreaExtentStump * totalArea;
            }

            if (amountForestFuel <= 0)
            {
                return;
            }
            double totalRepAreaFuel = 0;
            double totalRepAreaStump = 0.0;
            var speciesToRemoveStump = TreatmentModelControlTable.ForestFuelStumpExtraction.SelectedSpecies;
            // Stumps additionally need a positive stump utilization and, per unit, a dominant
            // species in the selected stump species list.
            bool isValidForStump = (treatmentType & (TreatmentType.FinalFelling)) > 0 && (TreatmentModelControlTable.Utilization.Stump > 0.0);
            foreach (TreatmentUnit tu in sortedTUWithBranchesAndNeedles.Keys)
            {
                bool isValidRepeatForTU = isValidForStump && speciesToRemoveStump.Contains(tu.GetBefore(tu.CurrentPeriod).DominantSpecies);
               
                if (sortedTUWithBranchesAndNeedles.Count <= 0)
                {
                    break;  //Break if sorted dictionary list is empty
                }

                // The cap is tested before adding a unit, so the unit that crosses it is still
                // included: with a cap of 30 and units of 20 each, two units (40) are marked.
                if (totalRepAreaFuel >= amountForestFuel)
                {
                    return;   //Return if amount of repeated area is above area extrated forest fuel
                }

                totalRepAreaFuel += tu.AdjustedAreaFactor;

                foreach (var treatment in tu.Treatments[tu.CurrentPeriod])
                {
                    // Unlike the priority setters, this match needs the exact treatment type, not
                    // a shared flag, and cutting details present.
                    if (treatment.TreatmentType != treatmentType || treatment.CuttingDetails == null) continue;
                    treatment.CuttingDetails.HarvestResiduesExtracted = true;
                    // A unit qualifies for stumps if half its area fits in the remaining budget,
                    // but its full area is counted: with budget 10, 6 used and area 8, 6 + 4 ≤ 10
                    // passes and usage becomes 14.
                    if (isValidRepeatForTU && ((totalRepAreaStump + (0.5 * tu.AdjustedAreaFactor)) <= areaExtentStump))
                    {
                        treatment.CuttingDetails.StumpsExtracted = true;
                        totalRepAreaStump += tu.AdjustedAreaFactor;
                    }
                    // A growth adjuster is added for each matching treatment, tied to this
                    // treatment type and the current period.
                    tu.AddGrowthAdjuster(new ForestFuelGrowthAdjuster(tu, treatmentType, tu.CurrentPeriod));
                }
            }
        }

        /// <summary>
        /// Sorts entries by value in descending order, then copies them into a new dictionary in
        /// that order for the caller to enumerate.
        /// </summary>
        private Dictionary<TreatmentUnit, double> sortDictionary(Dictionary<TreatmentUnit, double> data)
        {
            var list = new List<KeyValuePair<TreatmentUnit, double>>(data);
                 list.Sort(
                     delegate (KeyValuePair<TreatmentUnit, double> first, KeyValuePair<TreatmentUnit, double> second)
                     {
                         return second.Value.CompareTo(first.Value);
                     }
                 );

            var sortedDict = new Dictionary<TreatmentUnit, double>();
                foreach (KeyValuePair<TreatmentUnit, double> entry in list)
                {
                    sortedDict.Add(entry.Key, entry.Value);
                }

            return sortedDict;
        }  
      
        protected static double GetCurrentVolume(TreatmentUnit tu) {
            // Sums the Volume of every before-state ForestData result of the unit and scales it by
            // the unit's area factor.
            return tu.Result.Before<ForestData>().Sum(fd => fd.Volume) * tu.AdjustedAreaFactor;
        }

        protected static double GetHarvestVolume(TreatmentUnit tu, TreatmentType trmtType) {
            // return commercial harvest
            double vol = 0.0;
            var trmtData = tu.Result.Treatment(typeof(TreatmentData));
            foreach(TreatmentData td in trmtData)
            {
                // Takes VolumeCutTotal from the first treatment record sharing a flag with
                // trmtType; if none matches, the result is zero.
                if((td.Treatment & trmtType) > 0) {
                    vol = td.VolumeCutTotal;
                    break;
                }
            }
            return tu.AdjustedAreaFactor * vol;
        }
        #endregion

        #region public functions

        public abstract void Execute(TreatmentClassCollection aTClassCollection);

        #endregion
    }
}
