/*
 * Builds the labelled rows of a forest summary chart from the treatment units selected in an
 * initial state. CalculateValues runs the work on a background task in three steps: it collects
 * unit ids under a read lock, filtering by forest domain when one is set; it loads each unit's
 * stored data into a flat TUnitResult; and it feeds every unit through a list of aggregates that
 * sum or area-weight one measure each. A call that arrives while a calculation is running only
 * sets _refresh, and the running loop then starts over and returns the newer result. Missing
 * values are flagged per unit so that each aggregate can count them instead of treating them as
 * zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class ForestDataChartCalculator
    {
        private readonly string[] _forestDataPropertiesToLoad = { nameof(InitialState_ForestData.MeanAgeTotalExclOverstorey), nameof(InitialState_ForestData.Volume), nameof(InitialState_ForestData.MinFinalFellingAge) };
        private readonly string[] _siteDataPropertiesToLoad = { nameof(InitialState_SiteData.Bonitet) };
        private readonly string[] _tUnitExternalInfoPropertiesToLoad = { "LandUse" };

        /// <summary>
        /// Set by a call that arrives while a calculation is running; every stage checks it so the
        /// current pass stops early and the do-while loop runs again.
        /// </summary>
        private bool _refresh;
        /// <summary>
        /// Count of units that passed the domain filter; it is written while the ids are loaded and
        /// shown as the first chart row.
        /// </summary>
        private int _nrOfTUnits;
        /// <summary>
        /// Units that are included but whose adjusted area, after removing the impediment fraction,
        /// is effectively zero.
        /// </summary>
        private int _nrOfTUnitsNoArea;
        /// <summary>
        /// Gates every age, volume-mean and site-quality aggregate; when false their predicates
        /// reject all units.
        /// </summary>
        private bool _forestDataExist;
        private readonly IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _beforePropertyInfos;
        public bool Updating { get; private set; }
        private readonly object _updateLock = new object();

        public ForestDataChartCalculator()
        {
            _beforePropertyInfos = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
        }

        /// <summary>
        /// Returns null, not a result, when a calculation is already running; that running call
        /// repeats its work and returns the fresh rows instead.
        /// </summary>
        public async System.Threading.Tasks.Task<ICollection<ForestDataResult>> CalculateValues(InitialState initialState)
        {
            if (!tryStartUpdate())
            {
                //Refresh again after current calculation has finished.
                return null;
            }
            else
            {
                bool finished = false;
                try
                {
                    Updating = true;

                    // Evaluated once per call, before the repeat loop, so a refresh pass reuses
                    // this flag.
                    _forestDataExist = initialState.InitialStateManager.InitialStateExists(true, out ISet<Guid> existingTreatmentUnitGuids) &&
                                       initialState.AnalysisArea.TreatmentUnitCountInSelectedAreas > 0 &&
                                       existingTreatmentUnitGuids.Count > 0;


                    ICollection<ForestDataResult> result = null;
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        do
                        {
                            // Cleared at the start of each pass; a `continue` below jumps to the
                            // while test, which repeats the pass only if another request arrived
                            // meanwhile.
                            _refresh = false;

                            IList<Guid> tUnitGuids = loadTreatmentUnitGuids(initialState);
                            _nrOfTUnits = tUnitGuids.Count;

                            if (_refresh) continue;

                            IEnumerable<TUnitResult> results = calculateResultsPerTUnit(initialState.TargetDatabase, tUnitGuids);
                            if (_refresh) continue;

                            result = createRows(results);
                        } while (!(finished = tryFinishUpdate()));

                    });
                    // Rows from a pass that a refresh interrupted are overwritten by the next
                    // pass, so only a completed pass reaches the caller.
                    return result;
                }
                finally
                {
                    if (!finished) Updating = false;
                }
            }

        }

        private bool tryStartUpdate()
        {
            lock (_updateLock)
            {
                if (Updating)
                {
                    _refresh = true;
                    return false;
                }
                Updating = true;
                return true;
            }
        }

        private bool tryFinishUpdate()
        {
            lock (_updateLock)
            {
                if (_refresh) return false;
                Updating = false;
                return true;
            }
        }

        /// <summary>
        /// Returns an empty list when there is no state or analysis area; otherwise the ids of
        /// selected units that pass the domain filter, in selection order.
        /// </summary>
        private IList<Guid> loadTreatmentUnitGuids(InitialState initialState)
        {
            if (initialState == null || initialState.AnalysisArea == null) return new List<Guid>();

            //Filter by formulas for forest domains
            IDictionary<Guid, ForestDomain> tUnitDomains = null;
            if (initialState.InitialStateManager.FilterDomain != null)
            {
                // First throws if no active ForestDomainTemplate exists, so a domain filter
                // requires one active template.
                ForestDomainTemplate project = initialState.InitialStateManager.Project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>().First(t => t.Active);
                IDictionary<ForestDomain, IList<Forest.TreatmentUnitInfo>> forestDomains = project.EvaluateForestDomains(project.Project, true, false, null, null);
                tUnitDomains = project.FlipDictionary(forestDomains);
            }

            initialState.AnalysisArea.ReadWriteLock.EnterReadLock();
            try
            {
                List<Guid> guids = new List<Guid>();
                var tUnits = initialState.AnalysisArea.SelectedTreatmentUnits;
                _nrOfTUnitsNoArea = 0;
                var domainGuids = initialState.InitialStateManager.FilterDomainGuids;
                foreach (var tUnit in tUnits)
                {
                    // A unit is kept when no filter applies, or when its domain is known and
                    // either no domain ids are listed or its domain id is among them; a unit with
                    // no domain entry is dropped while filtering.
                    if (initialState.InitialStateManager.FilterDomain == null || tUnitDomains == null || (tUnitDomains.TryGetValue(tUnit.TreatmentUnitGuid, out ForestDomain domain) && (domainGuids == null || domainGuids.Contains(domain.Id))))
                    {
                        guids.Add(tUnit.TreatmentUnitGuid);
                        // For example AdjustedAreaFactor 2 with Impediment 1.0 gives 2 × 0
                        // = 0, so the unit is still included but also counted as having no area.
                        if (tUnit.AdjustedAreaFactor * (1.0 - tUnit.Impediment) < double.Epsilon)
                        {
                            _nrOfTUnitsNoArea++;
                        }
                    }
                }

                _nrOfTUnits = guids.Count;

                return guids;
            }
            finally
            {
                // Releasing only when held keeps the finally block from throwing if EnterReadLock
                // itself failed.
                if (initialState.AnalysisArea.ReadWriteLock.IsReadLockHeld)
                {
                    initialState.AnalysisArea.ReadWriteLock.ExitReadLock();
                }
            }
        }

        private static IEnumerable<TUnitResult> calculateResultsPerTUnit(DBInfo dbInfo, IEnumerable<Guid> treatmentUnitGuids)
        {
            HashSet<Guid> treatmentUnitGuidCollection = treatmentUnitGuids.ToHashSet<Guid>();
            using ForestDbContext context = dbInfo.CreateForestContext();
            // AsNoTracking with the four Includes loads all related initial-state rows in one
            // query; ToList runs it before the context is disposed, which matters because
            // createUnitResult reads the results lazily.
            IList<TreatmentUnitEntity> entities = (from treatmentUnit in context.TreatmentUnits.AsNoTracking().Where(treatmentUnit => treatmentUnitGuidCollection.Contains(treatmentUnit.TreatmentUnitGuid)).Include(treatmentUnit => treatmentUnit.InitialState_ForestData).Include(treatmentUnit => treatmentUnit.InitialState_SiteData).Include(treatmentUnit => treatmentUnit.InitialState_LandUseData).Include(treatmentUnit => treatmentUnit.InitialState_TreatmentUnit)
            select treatmentUnit).ToList();

            return createUnitResult(entities);
        }

        /// <summary>
        /// An iterator that runs only when run enumerates it; units with no
        /// InitialState_TreatmentUnit row are skipped entirely, so they appear in the unit count
        /// but in no aggregate.
        /// </summary>
        private static IEnumerable<TUnitResult> createUnitResult(IEnumerable<TreatmentUnitEntity> entities)
        {
            foreach (TreatmentUnitEntity treatmentUnitEntity in entities)
            {
                if (treatmentUnitEntity.InitialState_TreatmentUnit != null)
                {
                    TUnitResult unitResult = new()
                    {
                        Area = treatmentUnitEntity.InitialState_TreatmentUnit.Area,
                        AreaFactor = treatmentUnitEntity.InitialState_TreatmentUnit.AreaFactor,
                        Guid = treatmentUnitEntity.InitialState_TreatmentUnit.TreatmentUnitGuid
                    };

                    if (treatmentUnitEntity.InitialState_ForestData?.MeanAgeTotalExclOverstorey != null)
                    {
                        var value = treatmentUnitEntity.InitialState_ForestData?.MeanAgeTotalExclOverstorey;
                        // Values are rounded to two decimals per unit before weighting; a missing
                        // value leaves the field at 0 and sets its Null flag instead.
                        unitResult.MeanAgeTotal = Math.Round(value.GetValueOrDefault(), 2);
                    }
                    else
                    {
                        unitResult.MeanAgeTotalNull = true;
                    }

                    if (treatmentUnitEntity.InitialState_ForestData?.Volume != null)
                    {
                        var value = treatmentUnitEntity.InitialState_ForestData?.Volume;
                        unitResult.Volume = Math.Round(value.GetValueOrDefault(), 2);
                    }
                    else
                    {
                        unitResult.VolumeNull = true;
                    }

                    if (treatmentUnitEntity.InitialState_TreatmentUnit?.Impediment != null)
                    {
                        unitResult.Impediment = treatmentUnitEntity.InitialState_TreatmentUnit?.Impediment ?? 0.0f;
                    }
                    else
                    {
                        unitResult.ImpedimentNull = true;
                    }

                    if (treatmentUnitEntity.InitialState_SiteData?.Bonitet != null)
                    {
                        var value = treatmentUnitEntity.InitialState_SiteData?.Bonitet;
                        unitResult.Bonitet = Math.Round(value.GetValueOrDefault(), 2);
                    }
                    else
                    {
                        unitResult.BonitetNull = true;
                    }

                    if (treatmentUnitEntity.InitialState_ForestData?.MinFinalFellingAge != null)
                    {
                        var value = treatmentUnitEntity.InitialState_ForestData?.MinFinalFellingAge;
                        unitResult.FinalFellingAge = Math.Round(value.GetValueOrDefault(), 2);
                    }
                    else
                    {
                        unitResult.FinalFellingAgeNull = true;
                    }

                    // A null code, from a missing land-use row or from the conversion returning
                    // null, makes the unit productive by default.
                    LandUseCode? minValue = treatmentUnitEntity.InitialState_LandUseData?.LandUseBefore.ToValidEnumOrNull<LandUseCode>();

                    // Three classes result: productive (no code or ForestProductive), low
                    // productive (ForestNonProductive), and other (any other code, with both flags
                    // false).
                    unitResult.IsProductive = !minValue.HasValue || minValue.GetValueOrDefault() == LandUseCode.ForestProductive;
                    unitResult.IsLowProductive = minValue.HasValue && minValue.GetValueOrDefault() == LandUseCode.ForestNonProductive;

                    // A unit explicitly coded ForestProductive with a known impediment has its
                    // impediment zeroed, so only uncoded units can add impediment area below.
                    if (minValue.HasValue && minValue.GetValueOrDefault() == LandUseCode.ForestProductive && !(unitResult.ImpedimentNull))
                    {
                        unitResult.Impediment = 0.0;
                    }

                    yield return unitResult;
                }
            }
        }

        private IList<ForestDataResult> createRows(IEnumerable<TUnitResult> results)
        {
            List<ForestDataResult> resultList = new ();
            List<Aggregate> aggregates = new ();

            // Round -1 makes ToString print the count without number formatting.
            resultList.Add(new ForestDataResult(Resources.ForestDataChartControl_No_of_treatment_units, _nrOfTUnits, round: -1));

            if (_nrOfTUnitsNoArea > 0)
            {
                resultList.Add(new ForestDataResult(Resources.ForestDataChartControl_No_of_treatment_units_without_area, _nrOfTUnitsNoArea, round: -1));
            }

            aggregates.Add(new SimpleAreaAggregate(Resources.ForestDataChartControlTotal_area, t =>
            {
                // Per unit of AreaFactor this gives 1 + imp/(1 − imp) = 1/(1 − imp); with
                // impediment 0.2 and AreaFactor 10 the unit adds 10 × 1.25 = 12.5. The 0 < imp < 1
                // test avoids dividing by zero.
                double area = 1.0;
                if (t.IsProductive && t.Impediment > 0 && t.Impediment < 1)
                {
                    double factorPerHa = 1 / (1 - t.Impediment);
                    area += factorPerHa * t.Impediment;
                }
                return area;
            })
            { Round = 2 });

            aggregates.Add(new SimpleAreaAggregate(Resources.ForestDataChartControl_Productive_area, t => 1, t => t.IsProductive)
            { Round = 2 });

            // The impediment part of the total above: with impediment 0.2 and AreaFactor 10 this
            // adds 10 × 0.25 = 2.5, so productive plus impediment area gives the total for such
            // units.
            aggregates.Add(new SimpleAreaAggregate(Resources.ForestDataChartControl_Impediment_area, t => (1 / (1 - t.Impediment)) * t.Impediment, t => t.IsProductive && t.Impediment > 0 && t.Impediment < 1)
            { Round = 2 });

            aggregates.Add(new SimpleAreaAggregate(Resources.ForestDataChartControl_Lowproductive_area, t => 1, t => !t.IsProductive && t.IsLowProductive)
            { Round = 2 });

            aggregates.Add(new SimpleAreaAggregate(Resources.ForestDataChartControl_Other_area, t => 1, t => !t.IsProductive && !t.IsLowProductive)
            { Round = 2 });

            // No missing predicate here, so a unit without volume adds 0 and is not reported as
            // missing.
            aggregates.Add(new SimpleAreaAggregate(Resources.ForestDataChartControl_Total_volume, t => t.Volume, t => t.IsProductive && !t.IsLowProductive)
            { Round = 1 });

            // When _forestDataExist is false no unit passes, AreaSum stays 0 and the mean is 0/0 =
            // NaN, which run turns into 0.
            aggregates.Add(new MeanAreaAggregate(Resources.ForestDataChartControl_Mean_Volume_prod, t => t.Volume, t => _forestDataExist && t.IsProductive, t => t.VolumeNull)
            { Round = 1 });

            aggregates.Add(new MeanAreaAggregate(Resources.ForestDataChartControl_Mean_Volume_total, t => t.Volume, t => _forestDataExist, t => t.VolumeNull)
            { Round = 1 });

            aggregates.Add(new MeanAreaAggregate(Resources.ForestDataChartControl_Mean_age, t => t.MeanAgeTotal, t => _forestDataExist, t => t.MeanAgeTotalNull)
            { Round = 1 });

            // The missing predicate keeps units with no age out of the value sum; their default
            // age of 0 would otherwise satisfy the ≤ 20 test.
            aggregates.Add(new SimpleAreaAggregate(Resources.ForestDataChartControl_AreaLessThan20Years, t => 1, t => _forestDataExist && t.MeanAgeTotal <= 20, t => t.MeanAgeTotalNull)
            { Round = 1 });

            // A unit counts when its mean age has reached its minimum final felling age, e.g. age
            // 85 against 80; it is reported as missing if either age is absent.
            aggregates.Add(new SimpleAreaAggregate(Resources.ForestDataChartControl_AreaGreaterThanFFAge, t => 1, t => _forestDataExist && t.MeanAgeTotal >= t.FinalFellingAge, t => t.MeanAgeTotalNull || t.FinalFellingAgeNull)
            { Round = 1 });

            aggregates.Add(new SimpleAreaAggregate(Resources.ForestDataChartControl_VolumeGreaterThanFFAge, t => t.Volume, t => _forestDataExist && t.MeanAgeTotal >= t.FinalFellingAge, t => t.MeanAgeTotalNull || t.VolumeNull || t.FinalFellingAgeNull)
            { Round = 1 });

            aggregates.Add(new MeanAreaAggregate(Resources.ForestDataChartControl_MeanBonitet, t => t.Bonitet, t => _forestDataExist, t => t.BonitetNull)
            { Round = 2 });

            run(results, aggregates, resultList);
            return resultList;
        }

        /// <summary>
        /// Every unit is passed through all aggregates in a single enumeration, which is also when
        /// createUnitResult actually builds each unit.
        /// </summary>
        private void run(IEnumerable<TUnitResult> results, ICollection<Aggregate> aggregates, IList<ForestDataResult> resultList)
        {
            foreach (TUnitResult result in results)
            {
                if (_refresh) break;

                foreach (Aggregate aggregate in aggregates)
                {
                    aggregate.AggregateAction(result);
                }
            }
            // Stops with partial rows; the caller's loop discards them by running the pass again.
            if (_refresh) return;

            foreach (Aggregate aggregate in aggregates)
            {
                if (_refresh) return;

                object r = aggregate.GetResult();
                // A NaN from an empty mean becomes a boxed int 0, which ToString prints as "0"
                // without the N format applied to float and double values.
                if (r is double d && double.IsNaN(d))
                {
                    r = 0;
                }
                if (r is float f && float.IsNaN(f))
                {
                    r = 0;
                }

                // Rows are added in the order the aggregates were created, after the one or two
                // count rows.
                resultList.Add(new ForestDataResult(aggregate.Label, r, aggregate.MissingCount, aggregate.Round));
            }
        }

        /// <summary>
        /// One chart row: a label, a value of any type, how many contributing units lacked the
        /// value, and the number of decimals (-1 meaning unformatted).
        /// </summary>
        public struct ForestDataResult
        {
            public string Title;
            public object Value;
            public int MissingCount;
            public int Round;

            public ForestDataResult(string title, object value, int missing = 0, int round = -1)
            {
                Title = title;
                Value = value;
                MissingCount = missing;
                Round = round;
            }

            public override string ToString()
            {
                // With Round 1, a double 1234.56 prints as "1,234.6" in the current culture's
                // grouping; values that are neither float nor double, or Round -1, use their own
                // ToString.
                string value = Round > -1 ? (Value is float f ? f.ToString($"N{Round}") : Value is double d ? d.ToString($"N{Round}") : Value.ToString()) : Value.ToString();

                if (MissingCount > 0) value += $" ({MissingCount} missing values)";

                return value;
            }
        }

        /// <summary>
        /// Flat per-unit values; the Null flags tell a missing value apart from a real 0, since
        /// missing numbers are left at 0.
        /// </summary>
        private struct TUnitResult
        {
            internal double Area;
            internal double AreaFactor;
            internal double MeanAgeTotal;
            internal double Volume;
            internal double Impediment;
            internal double FinalFellingAge;
            internal double Bonitet;
            internal Guid Guid;
            internal bool VolumeNull;
            internal bool ImpedimentNull;
            internal bool FinalFellingAgeNull;
            internal bool MeanAgeTotalNull;
            internal bool BonitetNull;
            internal bool IsProductive;
            internal bool IsLowProductive;
        }

        /// <summary>
        /// An area-weighted mean, e.g. AreaFactor 2 with volume 100 and AreaFactor 3 with volume
        /// 200 gives (200 + 600) / 5 = 160.
        /// </summary>
        private class MeanAreaAggregate : SimpleAreaAggregate
        {
            public MeanAreaAggregate(string label, Func<TUnitResult, double> valueFunc, Predicate<TUnitResult> predicate = null, Predicate<TUnitResult> missingPredicate = null)
                : base(label, valueFunc, predicate, missingPredicate) { }

            public override object GetResult()
            {
                return ValueAreaSum / AreaSum;
            }
        }

        /// <summary>
        /// Sums value × AreaFactor over the units that pass the predicate; with a null predicate
        /// every unit passes.
        /// </summary>
        private class SimpleAreaAggregate : Aggregate
        {
            protected double AreaSum;
            protected double ValueAreaSum;

            private Func<TUnitResult, double> _func;
            private Predicate<TUnitResult> _pred;
            private Predicate<TUnitResult> _missingPredicate;

            public SimpleAreaAggregate(string label, Func<TUnitResult, double> valueFunc, Predicate<TUnitResult> predicate = null, Predicate<TUnitResult> missingPredicate = null)
                : base(label)
            {
                _func = valueFunc;
                _pred = predicate;
                _missingPredicate = missingPredicate;
            }

            public override Action<TUnitResult> AggregateAction => aggrFunc;

            private void aggrFunc(TUnitResult res)
            {
                // AreaFactor is added only when the value is present, so a unit with a missing
                // value adds to neither AreaSum nor ValueAreaSum, and increments MissingCount
                // instead.
                if (_pred is null || _pred(res))
                {
                    if (_missingPredicate is not null && _missingPredicate(res))
                    {
                        MissingCount++;
                    }
                    else
                    {
                        AreaSum += res.AreaFactor;
                        ValueAreaSum += _func(res) * res.AreaFactor;
                    }
                }
            }

            public override object GetResult()
            {
                return ValueAreaSum;
            }
        }

        /// <summary>
        /// Base for one chart measure: AggregateAction is called once per unit, then GetResult is
        /// read once, and the totals accumulate in the instance, so each instance serves only one
        /// pass.
        /// </summary>
        private abstract class Aggregate
        {
            public string Label;
            public abstract Action<TUnitResult> AggregateAction { get; }
            public abstract object GetResult();

            public Aggregate(string label)
            {
                Label = label;
                MissingCount = 0;
                // -1 means unformatted, matching the default that ForestDataResult uses.
                Round = -1;
            }

            public int MissingCount { get; set; }

            public int Round { get; set; }
        }
    }
}
