/*
 * Simulates storm wind-throw for one period across a collection of treatment units and marks the
 * units it hits. Execute is the entry point. It clears each class's wind-throw state, then
 * executeStorm asks calcWindDamages for a clamped damage index per tree (sensitivity times county
 * wind load), turns that into a damaged volume per treatment unit and builds a cumulative
 * selection distribution over the units. selectMostDamagedUnits then draws units at random from
 * that distribution until the removed volume reaches the target, giving each drawn unit a
 * proportion of 1.0 or the configured other-stand proportion. Period and exposure data are loaded
 * in the constructor only when the wind damage model is enabled, and the one Random drives both
 * random draws.
 */
namespace Teldevex.Heureka.DomainLayer.RegionalFramework.Storm
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
    using Teldevex.Heureka.DomainLayer.TreatmentModel;

    #endregion

    /// <summary>
    /// StormLagergren implementation
    /// </summary>
    public class StormLagergrenEngine
    {
        #region Fields

        /// <summary>
        /// The root stability parameters.
        /// </summary>
        private static readonly double[,] rootStabilityParameters = new[,]
                                                                       {
                                                                           { 0.2978, 0.4573, -0.2465, 0.74 }, 
                                                                           { 0.2001, 0.7559, -0.1242, 0.79 }, 
                                                                           { 0.1538, 0.9959, -0.0932, 0.82 }
                                                                       

                                                                       };

        /// <summary>
        /// The sensivity Parameters.
        /// </summary>
        private static readonly double[] sensivityParameters = new[] { 0.85, 1.7, 0.17 };

        /// <summary>
        /// The _configuration.
        /// </summary>
        private readonly TreatmentModelControlTable _configuration;

        /// <summary>
        /// The _exposure data.
        /// </summary>
        private readonly IDictionary<CountyCode, double> _exposureData;

        /// <summary>
        /// The _periods.
        /// </summary>
        private readonly IDictionary<int, IDictionary<CountyCode, StormPeriodData>> _periods;

        /// <summary>
        /// The _random.
        /// </summary>
        private readonly Random _random;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StormLagergrenEngine"/> class.
        /// </summary>
        /// <param name="configuration"> The configuration. </param>
        /// <param name="random"> </param>
        public StormLagergrenEngine(TreatmentModelControlTable configuration, Random random)
        {
            // A caller-supplied Random lets a run be repeated with a fixed seed; otherwise a new
            // instance is created. It feeds both the unit draw and the final-felling draw in
            // selectMostDamagedUnits.
            this._random = random ?? new Random();
            this._configuration = configuration;

            // With the model off, _periods and _exposureData stay null. Execute checks the same
            // flag first, so the private methods, which index _periods directly, are not reached
            // through it in that state.
            if (!this._configuration.UseWindDamageModel)
            {
                return;
            }

            // Get period data. The _periodData is a dictionary of period (5 years) and a dictionary ov county codes 
            // which contains a StormPeriodData structure with Windload and Intensity data
            this._periods = StormConfigurationHandler.GetPeriodData(configuration);

            // Get exposure data. The data is stored in a dictionary with CountyCode and the exposure
            this._exposureData = StormConfigurationHandler.GetExposureData(configuration);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The calc wind damages.
        /// </summary>
        /// <param name="aTClassCollection"> The _tr class collection. </param>
        /// <param name="period"> The current period. </param>
        /// <returns> A dictionary treatmentUnitGuid, treeguid, damage index. </returns>
        private Dictionary<Guid, Dictionary<Guid, double>> calcWindDamages(
            TreatmentClassCollection aTClassCollection, 
            int period)
        {
            // The outer key is each prediction unit's guid and the inner key each tree's guid. A
            // period with no storm data yields an empty dictionary rather than null.
            Dictionary<Guid, Dictionary<Guid, double>> result = new Dictionary<Guid, Dictionary<Guid, double>>();

            if (!this._periods.ContainsKey(period))
            {
                return result;
            }

            // periodData contain a dictionary with county codes whose value is Windload
            IDictionary<CountyCode, StormPeriodData> periodData = this._periods[period];

            foreach (TreatmentClass aTClass in aTClassCollection)
            {
                TreatmentUnit tu = aTClass.TreatmentUnit;

                // Skip units that has final felling the previous period
                if (
                    tu.Treatments[period].Any(
                        t => TreatmentCollection.IsFinalFelling(t.TreatmentType)))
                {
                    // Such units add no entries, so executeStorm finds none of their prediction
                    // units in the result and counts no damaged volume for them.
                    continue;
                }

                // The index is computed before the county check. The lookups below need it to hold
                // an entry for every prediction unit and tree visited, or the indexer throws
                // KeyNotFoundException.
                IDictionary<Guid, IDictionary<Guid, double>> calculateTotalSensitivityIndex = StormLagergren.CalculateTotalSensitivityIndex(tu, period, false);

                if (!periodData.ContainsKey(tu.SiteData.County))
                {
                    continue;
                }

                StormPeriodData stormData = periodData[tu.SiteData.County];

                foreach (PredictionUnit pu in tu.PredictionUnits)
                {
                    Guid puGuid = pu.PredictionUnitGuid;

                    IDictionary<Guid, double> treeIndex = calculateTotalSensitivityIndex[puGuid];

                    Dictionary<Guid, double> curDamageIndex = new Dictionary<Guid, double>();
                    // Add throws ArgumentException if the same prediction unit guid turns up
                    // twice, even under different treatment units.
                    result.Add(puGuid, curDamageIndex);

                    foreach (Tree tree in pu.Trees.TreesOnly)
                    {
                        // Only trees living trees
                        double curDamage = 0.0;
                        // Trees with no residual stems keep a damage of 0 but are still listed, so
                        // executeStorm can index every tree without a missing key.
                        if (tree.StemsResidual > 0)
                        {
                            // Example: an index of 0.4 with a wind load of 1.5 gives 0.6, while a
                            // wind load of 3.0 gives 1.2, which the checks below clamp to 1.0. The
                            // damage therefore always lies in [0, 1].
                            curDamage =
                                treeIndex[tree.TreeGuid]
                                * 1.0
                                * stormData.Windload;

                            if (curDamage < 0)
                            {
                                curDamage = 0;
                            }

                            if (curDamage > 1.0)
                            {
                                curDamage = 1.0;
                            }
                        }

                        curDamageIndex.Add(tree.TreeGuid, curDamage);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The executeStorm.
        /// </summary>
        private Dictionary<Guid, double> executeStorm(
            TreatmentClassCollection aTClassCollection, 
            int currentPeriod, 
            StringBuilder sblog)
        {
            // Null here and below means the storm had no effect, and Execute treats it as no
            // affected units.
            if (!this._periods.ContainsKey(currentPeriod))
            {
                return null;
            }

            Dictionary<Guid, Dictionary<Guid, double>> damageIndex = calcWindDamages(aTClassCollection, currentPeriod);

            // propWindThrow first holds each unit's damaged volume relative to its standing
            // volume, then is rescaled in place to shares that sum to 1.
            Dictionary<Guid, double> propWindThrow = new Dictionary<Guid, double>();

            // Dictionary with the accumulated proportional WindThrow
            Dictionary<Guid, double> accPropWindThrow = new Dictionary<Guid, double>();

            IDictionary<CountyCode, StormPeriodData> curPeriod = this._periods[currentPeriod];

            double vTarget = 0;
            double totalWindThrowProp = 0;
            TreatmentUnitCollection tucol = new TreatmentUnitCollection();

            foreach (TreatmentClass aTClass in aTClassCollection)
            {
                TreatmentUnit tu = aTClass.TreatmentUnit;

                // skip protection forest
                if ((tu.GetBefore(currentPeriod).PlotTypes & TreatmentUnitTypeEnum.Protection) > 0)
                {
                    continue;
                }

                if (!curPeriod.ContainsKey(tu.SiteData.County))
                {
                    continue;
                }

                // Only units that pass the protection and county filters go into tucol, which
                // selectMostDamagedUnits uses to turn a selected guid back into its unit.
                tucol.Add(tu);

                double curTuWi = 0.0;

                foreach (PredictionUnit pu in tu.PredictionUnits)
                {
                    if (!damageIndex.ContainsKey(pu.PredictionUnitGuid))
                    {
                        continue;
                    }

                    // Weight times the tree expansion factor scales each sample tree up to the
                    // unit. Each tree adds its stems times its volume in this period, times its
                    // damage index, times that factor.
                    double puFact = pu.Weight * pu.TreeExpansionFactor;

                    Dictionary<Guid, double> curDamageIndex = damageIndex[pu.PredictionUnitGuid];
                    foreach (Tree tree in pu.Trees.TreesOnly)
                    {
                        // Both this loop and calcWindDamages walk the same TreesOnly set, so each
                        // tree has an entry here. Trees with zero damage are skipped.
                        if (curDamageIndex[tree.TreeGuid] <= 0.0)
                        {
                            continue;
                        }

                        double curDamage = curDamageIndex[tree.TreeGuid];

                        double treeVol = tree.StemsResidualArray[currentPeriod]
                                         * tree.VolumeArray[currentPeriod]
                                         * curDamage
                                         * puFact;

                        curTuWi += treeVol;
                    }
                }

                // Units with effectively no damaged volume are left out of the distribution
                // altogether.
                if (Math.Abs(curTuWi) < Double.Epsilon)
                {
                    continue;
                }

                // Convert to kubm/ha (ad)
                curTuWi *= 0.001;

                // Calculate windthrow after storm
                double windThrow = curTuWi / tu.Before.Volume;

                // The ratio of damaged volume to the unit's standing volume becomes the unit's
                // weight in the random draw. vTarget sums the damaged volume scaled by each unit's
                // area factor.
                if (windThrow > 0)
                {
                    totalWindThrowProp += windThrow;
                    propWindThrow.Add(tu.TreatmentUnitGuid, windThrow);

                    // vTarget = target volym (summa volym på alla ytor i kubm)
                    vTarget += curTuWi * tu.AdjustedAreaFactor;
                }
            }

            // No trees affected by the storm
            if (Math.Abs(vTarget - 0) < Double.Epsilon)
            {
                return null;
            }

            // Example: weights 0.2, 0.3 and 0.5 keep those shares after dividing by their total of
            // 1.0, with cumulative values 0.2, 0.5 and 1.0. Each unit then owns the interval
            // [cumulative - share, cumulative), and a uniform draw picks it with probability equal
            // to its share. The order is the dictionary's enumeration order, which
            // selectMostDamagedUnits walks the same way.
            double cum = 0;
            // Iterating over a copy of the keys lets the loop rewrite values without enumerating
            // the dictionary it changes.
            foreach (Guid key in new List<Guid>(propWindThrow.Keys))
            {
                // Convert to proportional sum, Increasing order
                propWindThrow[key] = propWindThrow[key] / totalWindThrowProp;

                accPropWindThrow.Add(key, cum + propWindThrow[key]);

                cum += propWindThrow[key];
            }

            return this.selectMostDamagedUnits(vTarget, accPropWindThrow, propWindThrow, tucol);
        }

        /// <summary>
        /// The execute.
        /// </summary>
        /// <param name="aTClassCollection"> The _tr class collection. </param>
        public void Execute(TreatmentClassCollection aTClassCollection)
        {
            // Nothing is reset when the model is off, so WindThrownTreatment keeps whatever value
            // it had.
            if (!this._configuration.UseWindDamageModel)
            {
                return;
            }

            // Get the current period
            int currentPeriod = aTClassCollection[0].CurrentPeriod;

            // Clear previous result
            foreach (TreatmentClass aTClass in aTClassCollection)
            {
                aTClass.WindThrownTreatment = WindThrowTreatment.NoWindThrow;
            }

            // Every class is reset before this check, so a period without storm data still leaves
            // all classes at NoWindThrow. The period is read from the first class and used for the
            // whole collection.
            if (!this._periods.ContainsKey(currentPeriod))
            {
                return;
            }

            // Execute storm algorithm
            StringBuilder sblog = new StringBuilder();
            sblog.AppendLine("STORM ------------------");
            Dictionary<Guid, double> windthrowProp = this.executeStorm(aTClassCollection, currentPeriod, sblog);

            if (windthrowProp == null)
            {
                sblog.AppendFormat("No treatmentunits affected by storm").AppendLine();
                return;
            }

            sblog.AppendFormat("Number of treatmentunits affected by storm : {0}", windthrowProp.Count).AppendLine();
            foreach (TreatmentClass aTClass in aTClassCollection)
            {
                // Units outside the selection keep NoWindThrow, and their forest data is left
                // untouched.
                aTClass.WindThrownTreatment = WindThrowTreatment.NoWindThrow;
                Guid tuuid = aTClass.TreatmentUnit.TreatmentUnitGuid;
                double wthn = 0;

                if (windthrowProp.ContainsKey(tuuid))
                {
                    // A proportion of 1.0 marks a full removal by selectMostDamagedUnits. If
                    // WindThrowProportionOtherStands is itself 1.0, units given that proportion
                    // also land in this branch.
                    if (Math.Abs(windthrowProp[tuuid] - 1.0) < Double.Epsilon)
                    {
                        wthn = 1;
                        aTClass.WindThrownTreatment = this._configuration.DeadWoodProportionAfterStorm < 1.0
                                                          ? WindThrowTreatment.FinalFelling
                                                          : WindThrowTreatment.WindThrowNoTreatment;
                    }
                    else if (this._configuration.WindThrowProportionOtherStands > 0)
                    {
                        wthn = this._configuration.WindThrowProportionOtherStands;
                        // The same DeadWoodProportionAfterStorm threshold that picks FinalFelling
                        // for fully thrown units picks Thinning here for partly thrown ones.
                        aTClass.WindThrownTreatment = this._configuration.DeadWoodProportionAfterStorm < 1.0
                                                          ? WindThrowTreatment.Thinning
                                                          : WindThrowTreatment.WindThrowNoTreatment;
                    }

                    // A selected unit reaches this point even when neither branch applied, that is
                    // when the other-stand proportion is 0. Its proportion is then 0 and its
                    // treatment NoWindThrow, yet its forest data is still flagged WindThrow.
                    aTClass.WindThrowProportion = wthn;

                    ForestData curData = aTClass.TreatmentUnit.GetBefore(currentPeriod);
                    curData.WindThrow = true;
                    curData.WindThrowProportion = wthn;
                }
            }
        }

        /// <summary>
        /// The selectMostDamagedUnits. (Aff uddpickn.cs metod Uppskattning)
        /// </summary>
        /// <param name="vTarget">prop summan i kubikmeter som ska ramasseras ner bland tu.</param>
        /// <param name="cumulativeDamage">Kumulativ sannolikhet för att väljas.</param>
        /// <param name="damageProportion">TU sannolikhet.</param>
        /// <param name="tucol">De tu som ska sorteras ut, ca samma som de som har gallringsbidrag.</param>
        /// <returns>Lista av de tu som råkat ut för stormen och i vilken omfattning.</returns>
        private Dictionary<Guid, double> selectMostDamagedUnits(
            double vTarget, 
            Dictionary<Guid, double> cumulativeDamage, 
            Dictionary<Guid, double> damageProportion, 
            TreatmentUnitCollection tucol)
        {
            // Draws units without replacement from the cumulative distribution until the removed
            // volume acc_sum reaches vTarget or no candidates remain. Each drawn unit is either
            // fully removed (1.0) or hit by WindThrowProportionOtherStands, and its volume times
            // area factor, scaled by that proportion, is added to acc_sum.
            double acc_sum = 0; // accumulated damaged volume
            double sum = 0; // sum of Weigths :::::
            // sum is the area of all units drawn so far and areanorm the area of those fully
            // removed. Together they keep the fully removed area near ProbabilityForFinalFelling
            // of the drawn area.
            double areanorm = 0;
            Dictionary<Guid, double> check = new Dictionary<Guid, double>();

            while (acc_sum < vTarget && cumulativeDamage.Count > 0)
            {
                int i = 0;
                double num = this._random.NextDouble(); // Random 0 - 1
                Guid selected_puid = cumulativeDamage.Keys.ElementAt(i++);

                // A linear scan from the first key looks for the unit whose interval [cumulative -
                // share, cumulative) holds num. If none does, the scan stops at the last key and
                // the check below rejects it.
                while ((cumulativeDamage[selected_puid] - damageProportion[selected_puid] > num
                        || cumulativeDamage[selected_puid] <= num) && i < cumulativeDamage.Count)
                {
                    selected_puid = cumulativeDamage.Keys.ElementAt(i++);
                }

                // Removed units leave gaps in the intervals, which are not renormalised. A draw
                // that lands in a gap selects nothing and the outer loop simply draws again,
                // ending only once the target is met or every unit has been removed.
                if (cumulativeDamage[selected_puid] - damageProportion[selected_puid] <= num
                    && cumulativeDamage[selected_puid] > num)
                {
                    TreatmentUnit curTU = tucol.GetTreatmentUnitByGuid(selected_puid);
                    double mrandom = this._random.NextDouble();

                    sum += curTU.AdjustedAreaFactor;
                    // Example with ProbabilityForFinalFelling 0.3: a first unit of area 2 gives
                    // sum 2, and 0 < 0.6, so it is fully removed if mrandom ≤ 0.3, which makes
                    // areanorm 2. A next unit of area 3 gives sum 5, and 2 < 1.5 fails, so it gets
                    // the other-stand proportion whatever mrandom is.
                    if (areanorm < this._configuration.ProbabilityForFinalFelling * sum
                        && mrandom <= this._configuration.ProbabilityForFinalFelling)
                    {
                        // total removal of dead trees
                        double z = curTU.Before.Volume * curTU.AdjustedAreaFactor;
                        acc_sum += z;
                        areanorm += curTU.AdjustedAreaFactor;

                        // Each guid is removed from cumulativeDamage as soon as it is added to
                        // check, so a unit is chosen at most once and check.Add never meets a
                        // duplicate.
                        check.Add(selected_puid, 1.0);
                        cumulativeDamage.Remove(selected_puid);
                    }
                    else
                    {
                        acc_sum +=
                            curTU.Before.Volume * curTU.AdjustedAreaFactor
                            * this._configuration.WindThrowProportionOtherStands;
                        check.Add(selected_puid, this._configuration.WindThrowProportionOtherStands);
                        cumulativeDamage.Remove(selected_puid);
                    }
                }
            }

            return check;
        }

        #endregion
    }
}
