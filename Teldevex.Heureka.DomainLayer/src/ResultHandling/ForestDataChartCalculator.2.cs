/*
 * Builds the rows of a forest data summary for the current analysis area: the treatment unit
 * count, the units without area, and area-weighted totals and means of area, volume, age and
 * Bonitet. CalculateValues runs three stages on a worker task. loadTreatmentUnitGuids picks the
 * selected units that pass the forest domain filter, calculateResultData copies their
 * before-treatment result rows into a table, and calculateResultsPerTUnit turns each row into a
 * TUnitResult. createRows then feeds every TUnitResult through a list of Aggregate objects and
 * reads one value from each. A call that arrives mid-update sets the shared _refresh flag, which
 * stops the running stages and restarts the whole pass.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class ForestDataChartCalculator
    {
        /// <summary>
        /// Set by a CalculateValues call made while another is running; every stage and loop checks
        /// it so partial work is dropped and the pass starts again from loading the guids.
        /// </summary>
        private bool _refresh;
        /// <summary>
        /// First set to the number of filtered guids, then overwritten by calculateResultsPerTUnit
        /// with the number of result rows, which is the value shown in the first output row.
        /// </summary>
        private int _nrOfTUnits;
        /// <summary>
        /// Counted in loadTreatmentUnitGuids; the matching output row is added only when this is
        /// above zero.
        /// </summary>
        private int _nrOfTUnitsNoArea;
        /// <summary>
        /// When false, calculateResultsPerTUnit reads only area columns, and the aggregates whose
        /// predicates test this flag match no unit.
        /// </summary>
        private bool _forestDataExist;
        /// <summary>
        /// Resolved by reflection on ForestData; a name with no matching public property is skipped
        /// without error, and the same holds for the two arrays below.
        /// </summary>
        private readonly string[] _forestDataPropertiesToLoad = new[] {
            "MeanAgeTotalExclOverstorey",
            "Volume",
            "MinFinalFellingAge"
        };
        private readonly string[] _siteDataPropertiesToLoad = new[] {
            "Bonitet"
        };
        private readonly string[] _tUnitExternalInfoPropertiesToLoad = new[] {
            "LandUse"
        };
        /// <summary>
        /// Filled anew by initPropertyInfoList before each read and handed to the result reader;
        /// every value is null because no species groups are requested.
        /// </summary>
        private readonly IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _beforePropertyInfos;

        /// <summary>
        /// One output row: a label, a value and the number of units whose data was missing for that
        /// value.
        /// </summary>
        public struct ForestDataResult
        {
            public string Title;
            public Object Value;
            public int MissingCount;
            /// <summary>
            /// -1 means no rounding; any other value is the number of decimals used for float and
            /// double values in ToString.
            /// </summary>
            public int Round;
            public ForestDataResult(string title, object value, int missing = 0, int round = -1)
            {
                Title = title;
                Value = value;
                MissingCount = missing;
                Round = round;
            }
            /// <summary>
            /// For example, Value 1234.56 as a double with Round 1 and MissingCount 3 gives
            /// "1,234.6 (3 missing values)" under an English culture, since the N format uses the
            /// current culture's separators.
            /// </summary>
            public override string ToString()
            {
                string val;
                if (Round > -1 && Value is float) {
                    val = (((float)Value).ToString(string.Format("N{0}", Round)));
                }
                else if (Round > -1 && Value is double)
                {
                    val = ((double)Value).ToString(string.Format("N{0}", Round));
                } else
                {
                    val = Value.ToString();
                }
                if (MissingCount > 0)
                {
                    val += string.Format(" ({0} missing values)", MissingCount);
                }

                return val;
            }
        }

        /// <summary>
        /// Returns null at once when an update is already running, after flagging that update to
        /// restart, so the running call returns results built from the latest state.
        /// </summary>
        public async Task<ICollection<ForestDataResult>> CalculateValues(InitialState initialState)
        {
            if (Updating)
            {
                _refresh = true;
                return null;
            }

            try
            {
                Updating = true;
                ISet<Guid> potAreasFilter;
                // Requires an existing initial state, at least one unit in the selected areas and
                // a non-empty area filter set; only the set's count is used here.
                _forestDataExist = initialState.InitialStateManager.InitialStateExists(true, out potAreasFilter) && initialState.AnalysisArea.TreatmentUnitCountInSelectedAreas > 0 && potAreasFilter.Count > 0;
                ICollection<ForestDataResult> results = null;
                // The inner loop restarts on _refresh inside the task, and this outer loop repeats
                // the whole task if the flag was set again after the inner loop ended.
                do
                await Task.Run(() =>
                {
                    do
                    {
                        // Cleared before each pass so that only a request arriving during this
                        // pass makes it restart.
                        _refresh = false;
                        // Load all active tunit guids
                        var guids = loadTreatmentUnitGuids(initialState);
                        // A continue in a do-while jumps to the condition, which is true at this
                        // point, so the pass restarts.
                        if (_refresh) continue;
                        // Calulate data to generate result
                        var allTUnitsResult = calculateResultData(initialState, guids);
                        if (_refresh) continue;
                        // generate tunit results
                        var tUnitsResult = calculateResultsPerTUnit(allTUnitsResult);
                        if (_refresh) continue;
                        results = createRows(tUnitsResult);
                    }
                    while (_refresh);
                });
                while (_refresh);
                return results;
            }
            finally
            {
                Updating = false;
            }

        }

        public bool Updating
        {
            get;
            private set;
        }

        public ForestDataChartCalculator()
        {
            _beforePropertyInfos = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
        }

        /// <summary>
        /// Returns the guids of the selected treatment units that pass the forest domain filter and
        /// counts, among them, the units whose area is zero.
        /// </summary>
        private IList<Guid> loadTreatmentUnitGuids(InitialState initialState)
        {
            if (initialState == null || initialState.AnalysisArea == null)
            {
                return new List<Guid>();
            }

            IDictionary<Guid, ForestDomain> tUnitIdDic = null;
            // Builds a map from treatment unit guid to forest domain only when a filter domain is
            // set; First throws when no template is active.
            if (initialState.InitialStateManager.FilterDomain != null) {
                // Load Forestdomain Templates, to retrieve forest domains based on filter
                var forestDomainTemplate = initialState.InitialStateManager.Project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>().First(t => t.Active);
                var fdomTUnitDic = forestDomainTemplate.EvaluateForestDomains(forestDomainTemplate.Project, true);
                tUnitIdDic = forestDomainTemplate.FlipDictionary(fdomTUnitDic);
            }

            // Held while the selected units are enumerated so the collection is read under the
            // area's read lock.
            initialState.AnalysisArea.ReadWriteLock.EnterReadLock();
            try
            {
                var guids = new List<Guid>();
                var tUnits = initialState.AnalysisArea.SelectedTreatmentUnits;
                _nrOfTUnitsNoArea = 0;
                var filter = initialState.InitialStateManager.FilterDomainGuids;

                foreach (var tunit in tUnits)
                {
                    // if a filter is set, check if tunit is within set forest domain:
                    ForestDomain domain;

                    // A unit is kept when there is no filter domain or no map, or when the unit
                    // maps to a domain and either there is no guid filter or the filter holds that
                    // domain's Id; when filtering, a unit absent from the map is dropped.
                    if (initialState.InitialStateManager.FilterDomain == null 
                        || tUnitIdDic == null || (tUnitIdDic.TryGetValue(tunit.Guid, out domain) && 
                         (filter == null || filter.Contains(domain.Id)))) { 
                    guids.Add(tunit.Guid);
                        // A null impediment counts as 0; for example AdjustedAreaFactor 0.5 with
                        // impediment 1 gives 0.5 × 0 = 0, so the unit counts as having no area.
                        if (tunit.AdjustedAreaFactor * (1- (tunit.ImpedimentFraction.GetValueOrDefault()))  < Double.Epsilon) _nrOfTUnitsNoArea++;
                    }
                }
                _nrOfTUnits = guids.Count;
                return guids;
            }
            finally
            {
                // Exits only if this thread holds the lock, so the finally block does not throw
                // when it is reached without the lock.
                if (initialState.AnalysisArea.ReadWriteLock.IsReadLockHeld)
                {
                    initialState.AnalysisArea.ReadWriteLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Reads all before and after results with area and the requested properties, then returns
        /// a table with the same schema holding only the rows of the given guids; it returns an
        /// empty table when there are no guids or no results.
        /// </summary>
        private DataTable calculateResultData(InitialState initialState, IList<Guid> treatmentUnitGuids)
        {
            initPropertyInfoList();
            var reader = initialState.GetResultReader();
            reader.ReadArea = true;
            // The properties are registered on the reader before the empty check, so the reader is
            // set up even when no read follows.
            reader.AddProperty(_beforePropertyInfos, TreatmentUnitResultType.Before);
            if (treatmentUnitGuids.Count == 0)
            {
                return new DataTable();
            }
            var allResult = reader.GetBeforeAndAfterResults();

            if (allResult == null)
            {
                return new DataTable();
            }
            var result = allResult.Clone();

            foreach (var guid in treatmentUnitGuids)
            {
                if (_refresh) break;
                // Each guid runs its own filter-expression scan over the whole table, in guid
                // order, so rows come out grouped by unit.
                foreach (DataRow row in allResult.Select(string.Format("TreatmentUnitGuid = '{0}'", guid)))
                {
                    result.ImportRow(row);
                }
                
            }
            return result;
        }

        private IList<TUnitResult> calculateResultsPerTUnit(DataTable table)
        {
            // Replaces the guid count with the row count, so a unit with several rows counts more
            // than once and a unit with none does not count.
            _nrOfTUnits = table.Rows.Count;
            var resultRows = new List<TUnitResult>();
            foreach (DataRow row in table.Rows)
            {
                if (_refresh) break;

                var curResult = new TUnitResult();
                curResult.guid = (Guid)row["TREATMENTUNITGUID"];
                // A null area or area factor becomes 0, so such a unit adds nothing to any
                // area-weighted sum.
                curResult.area = row.IsNull("AREA")? 0 : Convert.ToDouble(row["AREA"]);
                curResult.areaFactor = row.IsNull("AREAFACTOR") ? 0 : Convert.ToDouble(row["AREAFACTOR"]);
                if (row.IsNull("IMPEDIMENT")) curResult.impedimentNull = true; else curResult.impediment = Convert.ToDouble(row["IMPEDIMENT"]);

                // Without forest data these fields keep their defaults: values 0, null flags
                // false, and both productivity flags false, so the unit falls under Other area.
                if (_forestDataExist)
                {
                    if (row.IsNull("MeanAgeTotalExclOverstorey")) curResult.meanAgeTotalNull = true; else curResult.meanAgeTotal = Convert.ToDouble(row["MeanAgeTotalExclOverstorey"]);
                    if (row.IsNull("Volume")) curResult.volumeNull = true; else curResult.volume = Convert.ToDouble(row["Volume"]);
                    if (row.IsNull("MinFinalFellingAge")) curResult.finalfellingageNull = true; else curResult.finalfellingage = Convert.ToDouble(row["MinFinalFellingAge"]);
                    if (row.IsNull("Bonitet")) curResult.bonitetNull = true; else curResult.bonitet = Convert.ToDouble(row["Bonitet"]);
                    // A unit with no land use counts as productive.
                    if (row.IsNull("LandUse"))
                    {
                        curResult.isProductive = true;
                    }
                    else
                    {
                        var tract = (LandUseCode)row["LandUse"];
                        curResult.isProductive = tract == LandUseCode.ForestProductive;
                        curResult.isLowProductive = tract == LandUseCode.ForestNonProductive;
                        // Low-productive forest keeps no impediment share; a null impediment stays
                        // flagged as null instead.
                        if (tract == LandUseCode.ForestNonProductive && !curResult.impedimentNull)
                        {
                            curResult.impediment = 0;
                        }
                    }
                }
                resultRows.Add(curResult);
            }

            return resultRows;
         }

        private void initPropertyInfoList()
        {
            // Cleared first because Dictionary.Add throws on a key already present when the list
            // is rebuilt on a later run.
            _beforePropertyInfos.Clear();
            loadProperties(typeof(ForestData), _forestDataPropertiesToLoad);
            loadProperties(typeof(SiteData), _siteDataPropertiesToLoad);
            loadProperties(typeof(TreatmentUnitExternalData), _tUnitExternalInfoPropertiesToLoad);
        }

        private void loadProperties(Type type, ICollection<string> properties)
        {
            foreach (var p in properties)
            {
                var dsProp = type.GetProperty(p);
                if (dsProp != null)
                {
                    _beforePropertyInfos.Add(dsProp, null);
                }
            }
        }

        /// <summary>
        /// Rows appear in the order added here: the unit counts first, then one row per aggregate
        /// in list order.
        /// </summary>
        private IList<ForestDataResult> createRows(IEnumerable<TUnitResult> results)
        {
            var resultList = new List<ForestDataResult>();
            var aggregates = new List<Aggregate>();

            resultList.Add(new ForestDataResult(Resources.ForestDataChartControl_No_of_treatment_units, _nrOfTUnits));
            if (_nrOfTUnitsNoArea > 0)
            {
                resultList.Add(new ForestDataResult(Resources.ForestDataChartControl_No_of_treatment_units_without_area, _nrOfTUnitsNoArea));
            }
            // Weighs each productive unit by 1/(1 − impediment); for areaFactor 4 and impediment
            // 0.2 this adds 4 × (1 + 1.25 × 0.2) = 5, so Total area equals the Productive,
            // Impediment, Low-productive and Other rows added together.
            aggregates.Add(new SimpleAreaAggregate(
                Resources.ForestDataChartControlTotal_area,
                t =>
                {
                    var prodImp = 1D;
                    if (t.isProductive && t.impediment > 0 && t.impediment < 1)
                    {
                        var prodImpFactor = 1D / (1 - t.impediment);
                        prodImp += prodImpFactor * t.impediment;
                    }
                    return prodImp;
                }) { Round = 2 });

            aggregates.Add(new SimpleAreaAggregate(
                Resources.ForestDataChartControl_Productive_area,
                t => 1D,
                t => t.isProductive) { Round = 2 });

            // Adds the impediment share scaled up from the productive area; with areaFactor 4 and
            // impediment 0.2 this gives 4 × 0.25 = 1, the part of 5 above 4 in the total area
            // example.
            aggregates.Add(new SimpleAreaAggregate(
                    Resources.ForestDataChartControl_Impediment_area,
                    t => (1D / (1 - t.impediment) * t.impediment),
                    t => t.isProductive && t.impediment > 0 && t.impediment < 1) { Round = 2 });

            aggregates.Add(new SimpleAreaAggregate(
                Resources.ForestDataChartControl_Lowproductive_area,
                t => 1D,
                t => !t.isProductive && t.isLowProductive) { Round = 2 });

            aggregates.Add(new SimpleAreaAggregate(
                Resources.ForestDataChartControl_Other_area,
                t => 1D,
                t => !t.isProductive && !t.isLowProductive) { Round = 2 });

            // Summed volume times area factor over productive units, with no missing-value check.
            aggregates.Add(new SimpleAreaAggregate(
                    Resources.ForestDataChartControl_Total_volume,
                    t => t.volume,
                    t => t.isProductive && !t.isLowProductive) { Round = 1 });

            // The mean divides only by the area of units whose volume is present, since missing
            // units add no area.
            aggregates.Add(new MeanAreaAggregate(
                Resources.ForestDataChartControl_Mean_Volume_prod,
                t => t.volume,
                t => _forestDataExist && t.isProductive,
                t => t.volumeNull ) { Round = 1 });

            aggregates.Add(new MeanAreaAggregate(
                Resources.ForestDataChartControl_Mean_Volume_total,
                t => t.volume,
                t => _forestDataExist,
                t => t.volumeNull) { Round = 1 });

            aggregates.Add(new MeanAreaAggregate(
                    Resources.ForestDataChartControl_Mean_age,
                    t => t.meanAgeTotal,
                    t => _forestDataExist,
                    t => t.meanAgeTotalNull) { Round = 1 });

            // The predicate is tested before the missing check, and a null age is read as 0, so a
            // unit with no age matches "≤ 20" and is counted as missing.
            aggregates.Add(new SimpleAreaAggregate(
                Resources.ForestDataChartControl_AreaLessThan20Years,
                t => 1,
                t => _forestDataExist && t.meanAgeTotal <= 20,
                t => t.meanAgeTotalNull) { Round = 1 });

            // Units with missing age or final felling age are counted as missing when they match
            // the predicate, never added to the area.
            aggregates.Add(new SimpleAreaAggregate(
                Resources.ForestDataChartControl_AreaGreaterThanFFAge,
                t => 1,
                t => _forestDataExist && t.meanAgeTotal >= t.finalfellingage,
                t => t.meanAgeTotalNull || t.finalfellingageNull ) { Round = 1 });

            aggregates.Add(new SimpleAreaAggregate(
                Resources.ForestDataChartControl_VolumeGreaterThanFFAge,
                t => t.volume,
                t => _forestDataExist && t.meanAgeTotal >= t.finalfellingage,
                t => t.meanAgeTotalNull || t.volumeNull || t.finalfellingageNull) { Round = 1 });

            aggregates.Add(new MeanAreaAggregate(
                    Resources.ForestDataChartControl_MeanBonitet,
                t => t.bonitet,
                t => _forestDataExist,
                t => t.bonitetNull ) { Round = 2 });

            run(results, aggregates, resultList);

            return resultList;
        }
        
        /// <summary>
        /// Feeds each unit to each aggregate in one pass, then collects the aggregate results; a
        /// refresh request stops either phase and leaves the list incomplete, which the restarting
        /// pass discards.
        /// </summary>
        private void run(IEnumerable<TUnitResult> results, ICollection<Aggregate> aggregates, IList<ForestDataResult> resultList)
        {
            foreach (var curResult in results)
            {
                if (_refresh) break;
                foreach (var aggregate in aggregates)
                {
                    aggregate.AggregateAction(curResult);
                }
            }
            if (_refresh) return;
            foreach (var aggregate in aggregates)
            {
                if (_refresh) return;
                var result = aggregate.GetResult();
                // A NaN, for example a mean over zero area, is shown as 0.
                if (result is double && (double.IsNaN((double) result))) result = 0;
                if (result is float && (float.IsNaN((float)result))) result = 0;
                resultList.Add(new ForestDataResult(aggregate.Label, result, aggregate.MissingCount, aggregate.Round));
            }
        }

        /// <summary>
        /// Per-unit values read from one result row; each Null flag marks a column that was null,
        /// in which case the paired value stays 0.
        /// </summary>
        private struct TUnitResult
        {
            internal double area;
            internal double areaFactor;
            internal double meanAgeTotal;
            internal double volume;
            internal double impediment;
            internal double finalfellingage;
            internal double bonitet;
            internal Guid guid;

            internal bool volumeNull;
            internal bool impedimentNull;
            internal bool finalfellingageNull;
            internal bool meanAgeTotalNull;
            internal bool bonitetNull;

            internal bool isProductive;
            internal bool isLowProductive;
        }

        /// <summary>
        /// Area-weighted mean: for areaFactor 2 with volume 100 and areaFactor 1 with volume 250,
        /// it returns (200 + 250) / 3 = 150.
        /// </summary>
        private class MeanAreaAggregate : SimpleAreaAggregate
        {
            public MeanAreaAggregate(string label, Func<TUnitResult, double> valueFunc, Predicate<TUnitResult> predicate = null, Predicate<TUnitResult> missingPredicate = null) : base(label, valueFunc, predicate, missingPredicate)
            {
            }

            public override object GetResult()
            {
                // When no unit was added, 0 / 0 gives NaN, which run turns into 0.
                return ValueAreaSum/AreaSum;
            }
        }

        /// <summary>
        /// Sums the value times the area factor over matching units with no missing data; with the
        /// value 1 the result is the matched area.
        /// </summary>
        private class SimpleAreaAggregate : Aggregate
        {
            private Func<TUnitResult, double> _func;
            private Predicate<TUnitResult> _pred;
            private Predicate<TUnitResult> _missingPredicate;
            protected double AreaSum;
            protected double ValueAreaSum;

            public SimpleAreaAggregate(string label, Func<TUnitResult, double> valueFunc, Predicate<TUnitResult> predicate = null, Predicate<TUnitResult> missingPredicate = null) : base(label)
            {
                _func = valueFunc;
                _pred = predicate;
                _missingPredicate = missingPredicate;
            }

            public override Action<TUnitResult> AggregateAction
            {
                get { return aggrFunc; }
            }

            void aggrFunc(TUnitResult res)
            {
                // A null predicate matches all units; a unit with missing data adds neither its
                // area nor a value, and counts as missing.
                if (_pred == null || _pred(res))
                {
                    if (_missingPredicate != null && _missingPredicate(res))
                    {
                        MissingCount++;
                    }
                    else
                    {
                        AreaSum += res.areaFactor;
                        // AreaSum is kept here as well, so the mean subclass can reuse this
                        // accumulation.
                        ValueAreaSum += _func(res)*res.areaFactor;
                    }
                }
            }

            public override object GetResult()
            {
                return ValueAreaSum;
            }
        }

        /// <summary>
        /// Accumulates one output value: AggregateAction is called once per unit, then GetResult is
        /// read once, with Label, MissingCount and Round copied into the output row.
        /// </summary>
        private abstract class Aggregate
        {
            public abstract Action<TUnitResult> AggregateAction { get; }
            public abstract object GetResult();
            public string Label;

            public Aggregate(string label)
            {
                Label = label;
                MissingCount = 0;
                Round = -1;
            }
            public int MissingCount { get; set; }
            public int Round { get; set; }
            
        }
    }
}
