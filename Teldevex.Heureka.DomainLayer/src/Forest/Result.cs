/*
 * Holds a treatment unit's results for one period in three maps keyed by result type (treatment,
 * before the activity, after the activity), each entry being an object array of result rows. A
 * result that is asked for but missing is built by reflection from its type's
 * TreatmentUnitResultAttribute, which decides which constructor arguments are passed, and is then
 * cached in the map that was asked. While before and after are marked the same, a lookup in one of
 * those two maps falls back to the other. Each row keeps a list of the unit's rows from its start
 * period up to itself, passed to result constructors that need earlier periods.
 * CreateCopyOfResults rebuilds a whole run's rows for chosen types and fills both the new rows and
 * the originals.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Contains various results from models evaluating simulation process for a given treatment unit
    /// </summary>
    public class Result : ICloneable
    {
        private TreatmentUnit _treatmentUnit;

        /// <summary>
        /// Rows of the same treatment unit from its StartPeriod up to and including this row,
        /// indexed by period minus StartPeriod; handed to result constructors whose attribute sets
        /// RequiresOtherResults.
        /// </summary>
        private IList<Result> _results;

        /// <summary>
        /// Each map goes from a result type to its rows; Treatment, Before and After read from
        /// these maps and also fill them.
        /// </summary>
        private Dictionary<Type, object[]> _treatment;
        private Dictionary<Type, object[]> _after;
        private Dictionary<Type, object[]> _before;

        private int _period;
        private double _year;
        /// <summary>
        /// Starts as true and is only cleared by SetBeforeAndAfterDifferent; while true, Before and
        /// After may serve each other's entries.
        /// </summary>
        private bool _beforeAndAfterSame;

        private IControlCategory _setting;

        private int _generation;

        /// <summary>
        /// The settings that System was in when the result row was Created
        /// </summary>
        public IControlCategory Setting
        {
            get { return _setting; }
            set { _setting = value; }
        }

        /// <summary>
        /// Tells if the result for the before management activity are different from the results for after management activity
        /// </summary>
        public bool BeforeAndAfterSame { get { return _beforeAndAfterSame; } }

        #region Get results

        public bool ContainsTreatment(Type t) { return _treatment.ContainsKey(t); }
        public bool ContainsAfter(Type t) { return _after.ContainsKey(t); }
        public bool ContainsBefore(Type t) { return _before.ContainsKey(t); }

        /// <summary>
        /// Has no fallback map, so a missing treatment result is always created and cached here.
        /// </summary>
        public object[] Treatment(Type t)
        {
            return getResult(t, _treatment, null, TreatmentUnitResultType.Treatment);
        }

        /// <summary>
        /// Lazy: the lookup, and any creation, runs only when enumeration starts, and each element
        /// is cast to T.
        /// </summary>
        public IEnumerable<T> Treatment<T>() where T : class
        {
            foreach (object o in Treatment(typeof(T))) { yield return (T)o; }
        }


        /// <summary>
        /// Falls back to the after map only while before and after are the same; otherwise a
        /// missing entry is created with the "before" flag set to true.
        /// </summary>
        public object[] Before(Type t)
        {
            return getResult(t, _before, _after, TreatmentUnitResultType.Before);
        }

        public IEnumerable<T> Before<T>() where T : class
        {
            foreach (object o in Before(typeof(T))) { yield return (T)o; }
        }

        public object[] After(Type t)
        {
            return getResult(t, _after, _before, TreatmentUnitResultType.After);
        }

        public IEnumerable<T> After<T>() where T : class
        {
            foreach (object o in After(typeof(T))) { yield return (T)o; }
        }


        #endregion Get results

        #region Get fundamental variables

        /// <summary>
        /// The Year that corresponds to the result
        /// </summary>
        public double Year
        {
            get { return _year; }
            internal set { _year = value; }
        }

        /// <summary>
        /// The regeneration generation the result corresponds to, in the forst main stand used, 0 = originalForest
        /// </summary>
        public int Generation
        {
            get { return _generation; }
        }

        /// <summary>
        /// The year/period corresponds to the result
        /// </summary>
        public int Period
        {
            get { return _period; }
        }

        /// <summary>
        /// The Treatmentunit which the result belongs to
        /// </summary>
        public TreatmentUnit TreatmentUnit
        {
            get { return _treatmentUnit; }
        }

        #endregion Get fundamental variables

        public Result Clone()
        {
            return new Result(this);
        }

        /// <summary>
        /// Puts the unit's stored rows for periods 0 to StartPeriod - 1 in front of the given rows.
        /// For example, with StartPeriod 3 the list begins with GetResult(0), GetResult(1) and
        /// GetResult(2).
        /// </summary>
        public static List<Result> MergeAllResults(TreatmentUnit treatmentUnit, IList<Result> results)
        {
            List<Result> allResults = new List<Result>();
            // first add results for periods not considered in this run (if simulation start was interrupted)
            for (int p1 = 0; p1 < treatmentUnit.StartPeriod; p1++) { allResults.Add(treatmentUnit.GetResult(p1)); }
            allResults.AddRange(results);
            return allResults;
        }

        #region Constructors

        /// <summary>
        /// Creates a result object for a period of a treatment unit
        /// </summary>
        public Result(TreatmentUnit treatmentUnit, int period)
        {
            if (treatmentUnit == null) { throw new ArgumentNullException("treatmentUnit"); }

            _beforeAndAfterSame = true;

            _treatment = new Dictionary<Type, object[]>();
            _after = new Dictionary<Type, object[]>();
            _before = new Dictionary<Type, object[]>();

            _treatmentUnit = treatmentUnit;
            _period = period;

            // Sized to hold periods StartPeriod..period. For example, StartPeriod 2 and period 5
            // give length 4: slots 0 to 2 hold periods 2 to 4 fetched from the unit, and slot 3
            // holds this row. A period one below StartPeriod gives an empty array, and a lower
            // period gives a negative length, which the runtime rejects with an exception.
            _results = new Result[_period + 1 - _treatmentUnit.StartPeriod]; //For more flexible results list
            for (int i = _treatmentUnit.StartPeriod; i < _period; i++)
            {
                _results[i - _treatmentUnit.StartPeriod] = _treatmentUnit.GetResult(i);
            }
            // This row only takes the last slot when its period lies inside the run.
            if (period >= _treatmentUnit.StartPeriod)
            {
                _results[_results.Count - 1] = this;
            }

            _year = _treatmentUnit.GetYear(_period);

            _generation = _treatmentUnit.GetGeneration(_period);
        }

        /// <summary>
        /// Chaining to the public constructor first rebuilds the history list and year from the new
        /// unit; then every result type is copied (a null filter means all types), cloning the
        /// elements that support it.
        /// </summary>
        internal Result(Result originalResult, TreatmentUnit newTreatmentUnit) :
            this(newTreatmentUnit, originalResult._period)
        {
            _beforeAndAfterSame = originalResult._beforeAndAfterSame;

            copyResults(originalResult._treatment, _treatment, null);
            copyResults(originalResult._before, _before, null);
            copyResults(originalResult._after, _after, null);
        }

        /// <summary>
        /// Clears everything in the treatment results
        /// For use when propagating the result through a treatment unit
        /// </summary>
        internal void ClearTreatmentResults()
        {
            _treatment.Clear();
        }

        /// <summary>
        /// Clears everything in the results for after
        /// For use when propagating the result through a treatment unit
        /// </summary>
        internal void ClearResultsAfter()
        {
            _after.Clear();
            _treatment.Clear();
        }

        /// <summary>
        /// The key is the runtime type of the first element, so the call needs at least one
        /// element; an existing entry of that type is replaced.
        /// </summary>
        internal void AddResultAfter(params object[] after)
        {
            _after[after[0].GetType()] = after;
        }

        internal void AddResultBefore(params object[] before)
        {
            _before[before[0].GetType()] = before;
        }

        internal void SetBeforeAndAfterDifferent()
        {
            _beforeAndAfterSame = false;
        }

        /// <summary>
        /// Precondition: originalResults holds one row per period from StartPeriod to
        /// CurrentPeriod, in order, so index p - StartPeriod is period p. Every entry in
        /// resultTypes must carry TreatmentUnitResultAttribute, or an ArgumentException names the
        /// type.
        /// </summary>
        internal static List<Result> CreateCopyOfResults(TreatmentUnit tUnit, Result[] originalResults,
            IList<Type> resultTypes)
        {
            /* Given a set of test result lists create another new set of results wiith the results
             * copied from the given test results. always copies the ForestData result */

            Dictionary<Type, TreatmentUnitResultAttribute> resultAttributes =
                new Dictionary<Type, TreatmentUnitResultAttribute>();
            foreach (Type t in resultTypes)
            {
                TreatmentUnitResultAttribute resAttr =
                    Attribute.GetCustomAttribute(t, typeof(TreatmentUnitResultAttribute))
                        as TreatmentUnitResultAttribute;
                if (resAttr == null)
                {
                    throw new ArgumentException(Properties.Resources.Result_CreateCopyOfResults_noTrmtUnitResultAttributeDefined + t.FullName);
                }

                // A type listed twice is kept once.
                if (!resultAttributes.ContainsKey(t))
                {
                    resultAttributes.Add(t, resAttr);
                }
            }


            List<Result> newResults = new List<Result>();
            // Each new row gets its own maps holding clones of the chosen types plus ForestData,
            // and all new rows share newResults as their history list, so constructors called
            // later see the copied rows.
            for (int p = tUnit.StartPeriod; p <= tUnit.CurrentPeriod; p++)
            {
                var treatment = new Dictionary<Type, object[]>();
                var after = new Dictionary<Type, object[]>();
                var before = new Dictionary<Type, object[]>();

                Result res = originalResults[p - tUnit.StartPeriod];
                copyResults(res._treatment, treatment, resultTypes);
                copyResults(res._after, after, resultTypes);
                copyResults(res._before, before, resultTypes);
                newResults.Add(new Result(tUnit, p, res.Year, res.Generation, treatment, after, before,
                   res._beforeAndAfterSame, newResults));
            }

            // add new result rows if needed
            foreach (Result r in newResults)
            {
                foreach (Type t in resultAttributes.Keys)
                {
                    TreatmentUnitResultAttribute resAttr = resultAttributes[t];

                    if (!resAttr.SingleResult)
                    {
                        if (resAttr.TreatmentResult)
                        {
                            addResult(t, resAttr, tUnit, r._period, TreatmentUnitResultType.Treatment, r._treatment, newResults);
                        }
                        else
                        {
                            object[] res = addResult(t, resAttr, tUnit, r._period, TreatmentUnitResultType.Before, r._before, newResults);
                            if (r._beforeAndAfterSame && !r._after.ContainsKey(t))
                            {
                                r._after.Add(t, res);
                            }
                            else
                            {
                                addResult(t, resAttr, tUnit, r._period, TreatmentUnitResultType.After, r._after, newResults);
                            }
                        }
                    }
                }
            }


            // Copies back into each original row the chosen types it lacks (copyResults never
            // overwrites an existing key), so the originals also hold the newly created results;
            // index p matches because both lists start at StartPeriod.
            for (int p = 0; p < newResults.Count; p++)
            {
                Result res = newResults[p];
                Result origRes = originalResults[p];
                copyResults(res._treatment, origRes._treatment, resultTypes);
                copyResults(res._after, origRes._after, resultTypes);
                copyResults(res._before, origRes._before, resultTypes);
                res._setting = null;
            }

            //Single results
            foreach (Type t in resultAttributes.Keys)
            {
                TreatmentUnitResultAttribute resAttr = resultAttributes[t];
                if (resAttr.SingleResult)
                {
                    object[] res = addResult(t, resAttr, tUnit, tUnit.StartPeriod, TreatmentUnitResultType.Treatment, newResults[0]._treatment, newResults);
                }
            }

            return newResults;
        }


        /// <summary>
        /// Creates a copy
        /// </summary>
        private Result(Result original)
        {
            _treatmentUnit = original._treatmentUnit;

            _period = original._period;
            _year = original._year;
            _generation = original._generation;

            _beforeAndAfterSame = original._beforeAndAfterSame;
            _setting = original._setting;
            // The history list is copied with this row in place of the original, so the clone
            // refers to itself rather than to the row it came from; the other rows stay shared.
            _results = original._results == null ? null : original._results.Select(r => r == original ? this : r).ToList();

            // Each result map is deep-copied so that later additions or clears on the clone leave
            // the original untouched.
            _treatment = deepCopyResults(original._treatment);
            _after = deepCopyResults(original._after);
            _before = deepCopyResults(original._before);
        }

        // Initialisation from when new treatment unit is created
        private Result(TreatmentUnit treatmentUnit, int period, double year, int generation,
            Dictionary<Type, object[]> treatment,
            Dictionary<Type, object[]> after, Dictionary<Type, object[]> before,
            bool beforeAndAfterSame, IList<Result> results)
        {
            _treatmentUnit = treatmentUnit;
            _results = _treatmentUnit.GetResults();
            _period = period;
            _year = year;
            _generation = generation;

            _treatment = treatment;
            _after = after;
            _before = before;
            _results = results;

            _beforeAndAfterSame = beforeAndAfterSame;
        }

        /// <summary>
        /// Elements implementing ICloneable are cloned; any other element is shared by reference
        /// between the two maps.
        /// </summary>
        private static Dictionary<Type, object[]> deepCopyResults(Dictionary<Type, object[]> original)
        {
            Dictionary<Type, object[]> copy = new Dictionary<Type, object[]>();
            foreach (Type t in original.Keys)
            {
                object[] temp = new object[original[t].Length];
                copy.Add(t, temp);
                for (int i = 0; i < temp.Length; i++)
                {
                    object o = original[t][i];
                    ICloneable c = o as ICloneable;
                    if (c != null)
                    {
                        temp[i] = c.Clone();
                    }
                    else
                    {
                        temp[i] = o;
                    }
                }
            }

            return copy;
        }

        /// <summary>
        /// Keys already present in newResults are left alone. Only elements implementing ICloneable
        /// are copied into the new array, with other slots left null, and an array with no
        /// cloneable element at all is not added.
        /// </summary>
        private static void copyResults(Dictionary<Type, object[]> originalResults, Dictionary<Type, object[]> newResults, IList<Type> resultTypesToCopy)
        {
            // Copies the assigned original result types to the newResults Dictionary
            foreach (Type t in originalResults.Keys)
            {
                if (resultTypesToCopy == null || resultTypesToCopy.Contains(t) || t == typeof(ForestData))
                {
                    //always copies the forestData result
                    if (!newResults.ContainsKey(t))
                    {
                        object[] temp = new object[originalResults[t].Length];
                        bool containsClones = false;
                        for (int i = 0; i < originalResults[t].Length; i++)
                        {
                            ICloneable c = originalResults[t][i] as ICloneable;
                            if (c != null)
                            {
                                temp[i] = c.Clone();
                                containsClones = true;
                            }
                        }
                        if (containsClones)
                        {
                            newResults.Add(t, temp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached array for the type when present; otherwise it creates the array,
        /// stores it under the type and returns it.
        /// </summary>
        private static object[] addResult(Type resultType, TreatmentUnitResultAttribute resAttr, TreatmentUnit tUnit, int period,
            TreatmentUnitResultType treatmentUnitResultType, Dictionary<Type, object[]> existingResults,
            List<Result> newResults)
        {
            if (!existingResults.ContainsKey(resultType))
            {
                object[] res = createResult(resultType, resAttr, tUnit, period, treatmentUnitResultType, newResults);
                existingResults.Add(resultType, res);
                return res;
            }
            else
            {
                return existingResults[resultType];
            }
        }

        /// <summary>
        /// Lookup order: first the map asked for, then the alternative map while before and after
        /// are the same, and last creation through the type's attribute, cached in the map asked
        /// for. The alternative is only read and never written, so after a fallback the asked-for
        /// map still lacks the entry.
        /// </summary>
        private object[] getResult(Type resultType, Dictionary<Type, object[]> existingResults,
            Dictionary<Type, object[]> alternativeExistingResults, TreatmentUnitResultType treatmentUnitResultType)
        {
            if (existingResults.ContainsKey(resultType))
            {
                return existingResults[resultType];
            }
            else if (alternativeExistingResults != null && _beforeAndAfterSame &&
                alternativeExistingResults.ContainsKey(resultType))
            {
                return alternativeExistingResults[resultType];
            }
            else
            {
                if (_treatmentUnit == null)
                {
                    throw new InvalidOperationException(
                        "Result cannot be retrived unless it is part of an active treatment unit");
                }
                TreatmentUnitResultAttribute resAttr =
                    Attribute.GetCustomAttribute(resultType, typeof(TreatmentUnitResultAttribute)) as
                        TreatmentUnitResultAttribute;
                if (resAttr == null)
                {
                    throw new ArgumentException("Given type has no result type attribute");
                }

                object[] res = createResult(resultType, resAttr, _treatmentUnit, _period,
                    treatmentUnitResultType, _results);
                existingResults.Add(resultType, res);
                return res;
            }
        }

        /// <summary>
        /// Builds the constructor signature from the attribute in this fixed order: TreatmentUnit,
        /// then int period (unless SingleResult), then bool isBefore (only for non-treatment,
        /// non-single types), then IList&lt;Result&gt; (if RequiresOtherResults), then
        /// List&lt;object&gt; (for multiple or class-distributed rows). For example, a non-single
        /// before/after type that needs other results must have a (TreatmentUnit, int, bool,
        /// IList&lt;Result&gt;) constructor.
        /// </summary>
        private static object[] createResult(Type resultType, TreatmentUnitResultAttribute resAttr, TreatmentUnit treatmentUnit, int period,
            TreatmentUnitResultType treatmentUnitResultType, IList<Result> results)
        {
            List<Type> ciSequence = new List<Type>();
            List<object> args = new List<object>();
            List<object> resultArray = new List<object>();

            // add arguments
            args.Add(treatmentUnit);
            ciSequence.Add(typeof(TreatmentUnit));

            if (!resAttr.SingleResult)
            {
                args.Add(period);
                ciSequence.Add(typeof(int));
            }

            if (!resAttr.TreatmentResult && !resAttr.SingleResult)
            {
                args.Add(treatmentUnitResultType == TreatmentUnitResultType.Before);
                ciSequence.Add(typeof(bool));
            }

            if (resAttr.RequiresOtherResults)
            {
                args.Add(results);
                ciSequence.Add(typeof(IList<Result>));
            }

            // For multi-row types the constructor fills the passed list itself, and its rows
            // become the returned array.
            if (resAttr.MultipleResultRows || resAttr.ClassDistributedResultRows)
            {
                args.Add(resultArray);
                ciSequence.Add(typeof(System.Collections.Generic.List<object>));
            }

            // find ci
            ConstructorInfo ci = resultType.GetConstructor(ciSequence.ToArray());
            if (ci == null)
            {
                throw new ArgumentException("Given type does not have required constructor");
            }
            try
            {
                object res = ci.Invoke(args.ToArray());
                // For a single-row type, the constructed object is the only element of the
                // returned array.
                if (!(resAttr.MultipleResultRows || resAttr.ClassDistributedResultRows))
                {
                    resultArray.Add(res);
                }
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the exception thrown inside the constructor rather than the reflection
                // wrapper, so callers see the model's own error type.
                if (ex.InnerException != null)
                {
                    throw ex.InnerException;
                }
                throw ex;
            }
            return resultArray.ToArray();
        }

        #endregion Constructors

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion ICloneable Members

        public override string ToString()
        {
            return "Year = " + this.Year.ToString() + " BeforeAndAfterSame = " + this.BeforeAndAfterSame.ToString();
        }
    }
}
