/*
 * Stores the treatments of one treatment unit in a jagged array with one slot per period, where
 * slot index equals period plus cHistoryOffset: slots 0 to 4 hold periods -5 to -1 and slot 5
 * holds period 0. Past treatments enter through the Add overloads that take database rows or
 * entities. There the years since treatment, first adjusted for NFI data, are turned by getPeriod
 * into a period back from period 0 and a year offset inside it, and anything more than 25 years
 * old is dropped. Simulated treatments are added at the current or a given period, and every
 * insertion goes through addTreatment, which keeps each period's array sorted by YearOffset. The
 * Find, FindTreatment, Occurences and GetYearsSinceLastTreatment methods walk that array backwards
 * from a start period, newest first, and report distances in periods back. Back and the
 * fertilization clearers rebuild a period's array from the treatments they keep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// A collection of treatments for a corresponding treatment unit.
    /// The treatments are saved in an array indexed by a period.
    /// The current period is the one corresponding to the time the unit was created, simulation periods follow, and there is a history of previous periods.
    /// </summary>
    public class TreatmentCollection
    {
        /// <summary>
        /// Treatment types listed one by one, None among them, unlike the combined masks below,
        /// which are meant for bit tests.
        /// </summary>
        public static TreatmentType[] SimulatedTreatmentTypes = new TreatmentType[] {
            TreatmentType.None,
            TreatmentType.Planting,
            TreatmentType.Cleaning,
            TreatmentType.Thinning,
            TreatmentType.FinalFelling,
            TreatmentType.SoilPreparation,
            TreatmentType.Fertilization,
            TreatmentType.Selection,
            TreatmentType.Burning,
            TreatmentType.NaturalRegeneration,
            TreatmentType.Sowing,
            TreatmentType.FinalFellingSeedTrees,
            TreatmentType.RemovalOfOverstorey,
            TreatmentType.NatureConservationUnderstoreyCleaning
        };

        /// <summary>
        /// Column ordinals for Add(IDataRecord, ...): each member's numeric value is passed
        /// straight to the IDataRecord getters, so the member order must match the record's column
        /// order. Only TreatmentTypeCode, YearsSinceTreatment, Extent, RegenerationSpecies and
        /// RegenerationSpecies1 are read here.
        /// </summary>
        public enum DBCol
        {
            ReferenceUnitGuid,
            TreatmentTypeCode,
            YearsSinceTreatment,
            Extent,
            RegenerationSpecies,
            RegenerationSpecies1,
            RegenerationSpecies2,
            RegenerationSpecies3,	
        }

        // Any treatment
        public const TreatmentType Any = 
            TreatmentType.Planting | TreatmentType.Cleaning | TreatmentType.Thinning |
            TreatmentType.FinalFelling | TreatmentType.SoilPreparation | TreatmentType.Fertilization |
            TreatmentType.OtherFelling | TreatmentType.Ditching | TreatmentType.Selection | 
            TreatmentType.Burning | TreatmentType.Pruning | 
            TreatmentType.Fencing | TreatmentType.NaturalRegeneration | TreatmentType.Sowing |
            TreatmentType.FinalFellingSeedTrees |TreatmentType.RemovalOfOverstorey | TreatmentType.ClosingDitch |
            TreatmentType.StumpExtraction | TreatmentType.HarvestResiduesExtraction |
            TreatmentType.NatureConservationUnderstoreyCleaning;

        /// <summary>
        /// Flag masks for bit tests of the form (type &amp; mask) &gt; 0, so a treatment matches a
        /// mask when it shares any flag with it. The static Is... helpers above repeat these same
        /// masks inline, so a change to a constant must be mirrored in its helper.
        /// </summary>
        public const TreatmentType Regeneration = TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration;
        public const TreatmentType Thinning = TreatmentType.Thinning | TreatmentType.Selection;
        public const TreatmentType Cleaning = TreatmentType.Cleaning | TreatmentType.NatureConservationUnderstoreyCleaning;
        public const TreatmentType SoilPreparation = TreatmentType.SoilPreparation | TreatmentType.Burning;
        public const TreatmentType SoilTreatments = TreatmentType.SoilPreparation | TreatmentType.Ditching | TreatmentType.Burning | TreatmentType.ClosingDitch;

        /// <summary>
        /// Felling covers thinning, selection and every kind of felling, but not stump or harvest
        /// residue extraction.
        /// </summary>
        public const TreatmentType Felling = TreatmentType.Thinning | TreatmentType.FinalFelling |
            TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey;

        /// <summary>
        /// Extraction is Felling plus stump extraction and harvest residue extraction.
        /// </summary>
        public const TreatmentType Extraction = TreatmentType.Thinning | TreatmentType.FinalFelling |
            TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey | 
            TreatmentType.StumpExtraction | TreatmentType.HarvestResiduesExtraction;

        /// <summary>
        /// ClearFertilizationsAtFinalFelling uses this mask to find the felling whose year sets its
        /// fertilization window.
        /// </summary>
        public const TreatmentType FinalFelling = TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees;

        /// <summary>
        /// Oldest history period as a negative number. CopyHistoricTreatments counts down from
        /// period 0 while the period stays above this bound, so it visits periods 0 to -4.
        /// </summary>
        public const int MaxHistory = -5;

        /// <summary>
        /// Valid periods afterwards run from -cHistoryOffset to maxPeriods - 1. For example, with
        /// maxPeriods 20 there are 25 slots: period -5 is at slot 0 and period 19 at slot 24.
        /// </summary>
        public TreatmentCollection(TreatmentUnit treatmentUnit, int maxPeriods)
        {
            _treatmentUnit = treatmentUnit;
            _maxPeriods = maxPeriods;
            int colCount = maxPeriods + cHistoryOffset;
            _list = new Treatment[colCount][];
            // Every slot starts as an empty array, not null. All readers rely on this when they
            // take Length or enumerate a slot.
            for (int i = 0; i < colCount; ++i)
                _list[i] = new Treatment[0];
        }

        /// <summary>
        /// True when the two values share at least one flag, so a combined mask such as Felling
        /// matches any of its members.
        /// </summary>
        public static bool IsOfTreatmentType(TreatmentType checkVal, TreatmentType targetVal)
        {
            return (checkVal & targetVal) > 0;
        }

        /// <summary>
        /// True when checkVal shares a flag with any of the given masks. With no masks it returns
        /// false.
        /// </summary>
        public static bool IsOfTreatmentType(TreatmentType checkVal, params TreatmentType[] targetVal)
        {
            return targetVal.Any(val => (checkVal & val) > 0);
        }

        /// <summary>
        /// Uses the same mask as the Thinning constant. The other Is... helpers likewise mirror the
        /// constants of the same name.
        /// </summary>
        public static bool IsThinning(TreatmentType type)
        {
            return (type & (TreatmentType.Thinning | TreatmentType.Selection)) > 0;
        }

        public static bool IsFinalFelling(TreatmentType type)
        {
            return (type & (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees)) > 0;
        }

        public static bool IsRegeneration(TreatmentType type)
        {
            return (type & (TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration)) > 0;
        }
        public static bool IsFelling(TreatmentType type)
        {
            return (type & (TreatmentType.Thinning | TreatmentType.FinalFelling |
            TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey)) > 0;
        }

        public static bool IsSoilPreparation(TreatmentType type)
        {
            return (type & (TreatmentType.SoilPreparation | TreatmentType.Burning)) > 0;
        }

        public static bool IsSoilTreatment(TreatmentType type)
        {
            return (type & (TreatmentType.SoilPreparation | TreatmentType.Ditching | 
                TreatmentType.Burning | TreatmentType.ClosingDitch)) > 0;
        }

        public static bool IsExtraction(TreatmentType type)
        {
            return (type & (TreatmentType.Thinning | TreatmentType.FinalFelling |
            TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees |
            TreatmentType.RemovalOfOverstorey | TreatmentType.StumpExtraction | TreatmentType.HarvestResiduesExtraction)) > 0;
        }

        /// <summary>
        /// Gets the list of treatments at the specified period between -MaxHistory and MaxPeriods
        /// </summary>
        public Treatment[] this[int index]
        {
            // Maps a period to its slot by adding cHistoryOffset, so index -5 is the oldest
            // history slot and MaxPeriods - 1 is the last one; an index outside that range raises
            // IndexOutOfRangeException. Every change to a period replaces its array, so an array
            // fetched here earlier keeps its old contents.
            get { return _list[index + cHistoryOffset]; }
        }

        /// <summary>
        /// Max treatment period saved (in addition to treatments at periods = 0 | sizeof history)
        /// </summary>
        public int Count
        {
            // Counts every slot, history included, so this equals MaxPeriods + cHistoryOffset and
            // not the number of simulation periods.
            get { return _list.Length; }
        }

        /// <summary>
        /// Max simulation periods
        /// </summary>
        public int MaxPeriods
        {
            get { return _maxPeriods; }
        }
        
        /// <summary>
        /// The current period of simulation
        /// </summary>
        public int CurrentPeriod
        {
            get { return _treatmentUnit.CurrentPeriod; }
        }

        /// <summary>
        /// Add a treatment for the current period
        /// </summary>
        /// <param name="treatment">The treatment to add</param>
        public void Add(Treatment treatment)
        {
            // Uses the unit's current period at the time of the call, so that period must be set
            // before adding.
            addTreatment(treatment, _treatmentUnit.CurrentPeriod + cHistoryOffset);
        }

        /// <summary>
        /// Clears all the treatments at the current period
        /// </summary>
        public void ClearTreatments()
        {
            // Replaces the array instead of emptying it, so arrays already handed out by the
            // indexer are left intact.
            _list[_treatmentUnit.CurrentPeriod + cHistoryOffset] = new Treatment[0];
        }

        /// <summary>
        /// Clears all the treatments for all periods
        /// </summary>
        public void ClearAllTreatments()
        {
            // count equals MaxPeriods, so the loop clears periods 0 to MaxPeriods - 1 and leaves
            // the five history slots untouched.
            int count = Count - cHistoryOffset;
            for (int period = 0; period < count; ++period)
                _list[period + cHistoryOffset] = new Treatment[0];
        }

        /// <summary>
        /// Clears all the fertilization treatments for the specified period
        /// </summary>
        /// <param name="period">The period to clear</param>
        /// <param name="intensive">If true, only the intensive treatments are cleared, else only the extensive</param>
        public void ClearFertilizationTreatments(int period, bool intensive)
        {
            // Keeps every non-fertilization, and every fertilization whose intensity differs from
            // the one asked for. A fertilization without FertilizationDetails counts as extensive,
            // so it is removed only when intensive is false.
            int index = period + cHistoryOffset;
            if (_list[index].Length > 0)
            {
                System.Collections.ArrayList newTreatments = new System.Collections.ArrayList();
                for (int i = 0; i < _list[index].Length; ++i)
                {
                    var t = _list[index][i];
                    // This is an exact equality test, so a treatment whose type combines
                    // Fertilization with other flags is kept whatever its details.
                    if (t.TreatmentType == TreatmentType.Fertilization)
                    {
                        // With intensive true, fertilizations with null details or with Intensive
                        // false are kept, so only intensive ones go. With intensive false, null
                        // details fail both branches and are dropped, as are details with
                        // Intensive false.
                        if (t.FertilizationDetails == null & intensive)
                            newTreatments.Add(t);
                        else if (t.FertilizationDetails != null && t.FertilizationDetails.Intensive != intensive)
                            newTreatments.Add(t);
                    }
                    else
                        newTreatments.Add(t);
                }
                // The period is emptied and refilled through addTreatment, which sorts by
                // YearOffset again and resets each kept treatment's CheckerboardColor to the
                // unit's.
                _list[index] = new Treatment[0];
                for (int i = 0; i < newTreatments.Count; ++i)
                    addTreatment((Treatment)newTreatments[i], index);
                newTreatments.Clear();
            }
        }

        /// <summary>
        /// Scans periods from startPeriod to the unit's current period inclusive, oldest first,
        /// through the unit's Treatments indexer. It lists each period holding a treatment that
        /// shares a flag with treatmentType.
        /// </summary>
        public static List<int> GetTreatmentPeriods(TreatmentUnit tUnit, int startPeriod, TreatmentType treatmentType)
        {
            List<int> periodsWithTreatment = new List<int>();
            for (int p = startPeriod; p <= tUnit.CurrentPeriod; ++p)
            {
                foreach (var t in tUnit.Treatments[p])
                    if ((t.TreatmentType & treatmentType) != 0)
                    {
                        // A period is added once per matching treatment, so a period with two
                        // matches appears twice in the result.
                        periodsWithTreatment.Add(p);
                    }
            }
            return periodsWithTreatment;
        }

        /// <summary>
        /// Walks back from periodFF to period 0 and removes fertilizations of the given intensity
        /// dated at or after noOfYears before the final felling in periodFF. Returns the earliest
        /// period from which one was removed. It returns periodFF when nothing was removed or when
        /// periodFF holds no final felling.
        /// </summary>
        public int ClearFertilizationsAtFinalFelling(int periodFF, bool intensive, double noOfYears)
        {
            int limitPeriod = periodFF; // Default return value, ie no fertilization omitted
            int index = periodFF + cHistoryOffset;
            double ffYear = -1;
            for (int i = 0; i < _list[index].Length; ++i)
            {
                // Takes the first treatment in the period that shares a flag with the FinalFelling
                // mask. Since the array is sorted by YearOffset, this is the earliest final
                // felling of the period.
                if (((int)_list[index][i].TreatmentType & (int)TreatmentCollection.FinalFelling) > 0)
                {
                    // The felling's absolute year is the period's start year from the unit plus
                    // the treatment's offset within that period.
                    ffYear = _treatmentUnit.GetYear(periodFF) + _list[index][i].YearOffset;
                    break;
                }
            }
            // -1 is the not-found marker, so without a final felling nothing is changed and
            // periodFF is returned.
            if (ffYear == -1)
                return limitPeriod;
        
            // The walk stops at slot cHistoryOffset, which is period 0, so history periods are
            // never altered.
            for (int i = index; i >= cHistoryOffset; --i)
            {
                double periodYear = _treatmentUnit.GetYear(i - cHistoryOffset);
                // Ends the walk at the first period whose start year lies before the window start,
                // ffYear - noOfYears. For example, with ffYear 40 and noOfYears 10, a period
                // starting in year 30 is still processed and one starting in year 25 ends the
                // walk.
                if (periodYear < ffYear - noOfYears)
                    break;
                if (_list[i].Length > 0)
                {
                    System.Collections.ArrayList newTreatments = new System.Collections.ArrayList();
                    for (int j = 0; j < _list[i].Length; ++j)
                    {
                        var t = _list[i][j];
                        // A fertilization is a candidate when its own year (period start plus
                        // YearOffset) is at or after the window start. The same intensity rule as
                        // in ClearFertilizationTreatments then decides which candidates are
                        // dropped; everything else is kept.
                        if (t.TreatmentType == TreatmentType.Fertilization && t.YearOffset + periodYear >= ffYear - noOfYears)
                        {
                            if (t.FertilizationDetails == null & intensive)
                                newTreatments.Add(t);
                            else if (t.FertilizationDetails != null && t.FertilizationDetails.Intensive != intensive)
                                newTreatments.Add(t);
                        }
                        else
                            newTreatments.Add(t);
                    }
                    // A shorter list means something was removed. Because the walk goes backwards,
                    // the last assignment leaves the earliest such period.
                    if (newTreatments.Count != _list[i].Length)
                        limitPeriod = i - cHistoryOffset;
                    _list[i] = new Treatment[0];
                    for (int j = 0; j < newTreatments.Count; ++j)
                        addTreatment((Treatment)newTreatments[j], i);
                    newTreatments.Clear();
                }
            }
            return limitPeriod;
        }

        /// <summary>
        /// Add a treatment for the specified period
        /// </summary>
        /// <param name="period">The period at which this treatment takes place</param>
        /// <param name="treatment">The treatment to set</param>
        public void Add(int period, Treatment treatment)
        {
            // period is absolute, not relative to the current period. Negative values reach the
            // history slots.
            addTreatment(treatment, period + cHistoryOffset);
        }

        /// <summary>
        /// Find a treatment, starting at the current period and going back to the earliest saved treatment
        /// </summary>
        /// <param name="treatment">The treatment type to find</param>
        /// <returns>Period ith the treatment (-1 at not found)</returns>
        public int Find(TreatmentType treatment)
        {
            // Passing _list.Length as the period limit lets the search reach back to the oldest
            // history slot.
            return Find(_treatmentUnit.CurrentPeriod, treatment, _list.Length, TreatmentType.None);
        }

        /// <summary>
        /// Find a treatment, starting at the current period and going back to the earliest saved treatment
        /// </summary>
        /// <param name="treatment">The treatment type to find</param>
        /// <returns>Treatment with the treatment or null if not found</returns>
        public Treatment FindTreatment(TreatmentType treatment)
        {
            int period;
            // The found period is discarded; only the treatment, or null, is returned.
            return FindTreatment(_treatmentUnit.CurrentPeriod, treatment, _list.Length, TreatmentType.None, out period);
        }

        /// <summary>
        /// Find a treatment, starting at the current period and going back to the earliest saved treatment
        /// </summary>
        /// <param name="treatment">The treatment type to find</param>
        /// <param name="period">The period ith the treatment (-1 at not found)</param>
        /// <returns>Treatment with the treatment or null if not found</returns>
        public Treatment FindTreatment(TreatmentType treatment, out int period)
        {
            return FindTreatment(_treatmentUnit.CurrentPeriod, treatment, _list.Length, TreatmentType.None, out period);
        }

        /// <summary>
        /// Find a treatment, starting at the current period and going back to the earliest saved treatment
        /// </summary>
        /// <param name="treatment">The treatment type to find</param>
        /// <param name="databaseOrigin">The source of the treatment (false if it was scheduled by the simulation)</param>
        /// <returns>Period ith the treatment (-1 at not found)</returns>
        public int Find(TreatmentType treatment, bool databaseOrigin)
        {
            // Only treatments whose DataBaseOrigin equals databaseOrigin can match or stop the
            // search.
            return Find(_treatmentUnit.CurrentPeriod, treatment, _list.Length, TreatmentType.None, databaseOrigin);
        }

        /// <summary>
        /// Find a treatment, starting at the current period and going back to maxPeriods periods back
        /// </summary>
        /// <param name="treatment">The treatment type to find</param>
        /// <param name="databaseOrigin">The source of the treatment (false if it was scheduled by the simulation)</param>
        /// <param name="maxPeriods">Upper boundary for the search</param>
        /// <returns>Period ith the treatment (-1 at not found)</returns>
        public int Find(TreatmentType treatment, int maxPeriods, bool databaseOrigin)
        {
            return Find(_treatmentUnit.CurrentPeriod, treatment, maxPeriods, TreatmentType.None, databaseOrigin);
        }

        /// <summary>
        /// Find a treatment, starting at the current period and going back to maxPeriods periods back
        /// </summary>
        /// <param name="treatment">The treatment type to find</param>
        /// <param name="maxPeriods">Upper boundary for the search</param>
        /// <returns>Period ith the treatment (-1 at not found)</returns>
        public int Find(TreatmentType treatment, int maxPeriods)
        {
            return Find(_treatmentUnit.CurrentPeriod, treatment, maxPeriods, TreatmentType.None);
        }

        /// <summary>
        /// Find a treatment, starting at startPeriod and going back to the earliest saved treatment
        /// </summary>
        /// <param name="startPeriod">The first period in the search</param>
        /// <param name="treatment">The treatment type to find</param>
        /// <returns>Period ith the treatment (-1 at not found)</returns>
        public int Find(int startPeriod, TreatmentType treatment)
        {
            return Find(startPeriod, treatment, _list.Length, TreatmentType.None);
        }

        /// <summary>
        /// Find a treatment, starting at startPeriod and going back to the earliest saved treatment or the first instance of stopTreatment
        /// </summary>
        /// <param name="startPeriod">The first period of the search</param>
        /// <param name="treatment">The treatment to find</param>
        /// <param name="stopTreatment">The treatment which stops the search</param>
        /// <returns>The period with the treatment (-1 at not found or at stopTreatment)</returns>
        public int Find(int startPeriod, TreatmentType treatment, TreatmentType stopTreatment)
        {
            return Find(startPeriod, treatment, _list.Length, stopTreatment);
        }

        /// <summary>
        /// Find a treatment, starting at the current period and going back to the earliest saved treatment or the first instance of stopTreatment
        /// </summary>
        /// <param name="treatment">The treatment to find</param>
        /// <param name="stopTreatment">The treatment which stops the search</param>
        /// <returns>The period with the treatment (-1 at not found or at stopTreatment)</returns>
        public int Find(TreatmentType treatment, TreatmentType stopTreatment, bool databaseOrigin)
        {
            return Find(_treatmentUnit.CurrentPeriod, treatment, _list.Length, stopTreatment, databaseOrigin);
        }

        /// <summary>
        /// Find a treatment, starting at the current period and going back to the earliest saved treatment or the first instance of stopTreatment
        /// </summary>
        /// <param name="treatment">The treatment to find</param>
        /// <param name="stopTreatment">The treatment which stops the search</param>
        /// <returns>The period with the treatment (-1 at not found or at stopTreatment)</returns>
        public int Find(TreatmentType treatment, TreatmentType stopTreatment)
        {
            return Find(_treatmentUnit.CurrentPeriod, treatment, _list.Length, stopTreatment);
        }

        /// <summary>
        /// Find a treatment, starting at the current period and going back to the maxPeriods periods back or the first instance of stopTreatment
        /// </summary>
        /// <param name="treatment">The treatment to find</param>
        /// <param name="maxPeriods">The upper boundary of the search</param>
        /// <param name="stopTreatment">The treatment which stops the search</param>
        /// <returns>The period with the treatment (-1 at not found or at stopTreatment)</returns>
        public int Find(TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment)
        {
            return Find(_treatmentUnit.CurrentPeriod, treatment, maxPeriods, stopTreatment);
        }

        /// <summary>
        /// Find a treatment, starting at startPeriod and going back to the maxPeriods periods back or the first instance of stopTreatment
        /// </summary>
        /// <param name="startPeriod">The beginning of our search, current treatment period is 0</param>
        /// <param name="treatment">The treatment to find</param>
        /// <param name="maxPeriods">The upper boundary of the search</param>
        /// <param name="stopTreatment">The treatment which stops the search</param>
        /// <returns>The period with the treatment (-1 at not found or at stopTreatment)</returns>
        public int Find(int startPeriod, TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment)
        {
            // Searches from startPeriod back through at most maxPeriods periods, startPeriod
            // included. It returns how many periods back the match lies (0 for startPeriod
            // itself), not the absolute period. -1 means there was no match or a stop treatment
            // was met first.
            int cHistoryStartPeriod = startPeriod + cHistoryOffset;
            // end is exclusive and is clipped at -1, so the walk never goes below slot 0. For
            // startPeriod 3 and maxPeriods 2, slots 8 and 7 (periods 3 and 2) are searched. A
            // maxPeriods of 0 or less searches nothing.
            int end = Math.Max(-1, cHistoryStartPeriod - maxPeriods);
            int period = cHistoryStartPeriod;
            while (period > end)
            {
                // Each period's array is walked from the end, so the treatment with the largest
                // YearOffset, the most recent, is seen first.
                for (int i = _list[period].Length - 1; i >= 0; --i)
                {
                    // The match test comes before the stop test, so a treatment that fits both
                    // masks counts as found. A stopTreatment of None has no flags and never stops
                    // the search.
                    if (((int)_list[period][i].TreatmentType & (int)treatment) > 0)
                        return cHistoryStartPeriod - period;
                    if (((int)_list[period][i].TreatmentType & (int)stopTreatment) > 0)
                        return -1;
                }
                --period;
            }
            return -1;
        }

        /// <summary>
        /// Works like Find, but with no period limit and one rule for fertilization. When
        /// treatmentType is exactly Fertilization, intensive fertilizations are skipped, and one
        /// without details counts as non-intensive. Returns the periods back from period and the
        /// treatment found, or -1 and null.
        /// </summary>
        private int findTreatmentNoIntensive(TreatmentType treatmentType, TreatmentType? stopTreatment, int period, out Treatment tOut)
        {
            int cHistoryStartPeriod = period + cHistoryOffset;

            // Find treatment
            for (int p = cHistoryStartPeriod; p >= 0; --p)
            {
                for(int i = _list[p].Length - 1; i >= 0; --i)
                {
                    Treatment t = _list[p][i];
                    if(IsOfTreatmentType(t.TreatmentType, treatmentType))
                    {
                        // An intensive fertilization skipped here can still end the search below
                        // if it matches stopTreatment.
                        if (treatmentType != TreatmentType.Fertilization ||
                            (t.FertilizationDetails == null || t.FertilizationDetails.Intensive == false))
                        {
                            tOut = t;
                            return cHistoryStartPeriod - p;
                        }
                    }
                    // A null stopTreatment never stops the search.
                    if(stopTreatment != null && IsOfTreatmentType(t.TreatmentType, stopTreatment.Value))
                    {
                        tOut = null;
                        return -1;
                    }
                }
            }
            tOut = null;
            return -1;
        }

        public double? GetYearsSinceLastTreatment(TreatmentType type,
            TreatmentType? stopTreatment = null, int? period = null)
        {
            // Without a period, the search starts at the unit's current period.
            int p = period != null ? period.Value : _treatmentUnit.CurrentPeriod;

            Treatment t;
            int backPeriods = findTreatmentNoIntensive(type, stopTreatment, p, out t);

            if (backPeriods >= 0)
            {
                int lastPeriod = p - backPeriods;
                // Takes the years from the start of period p back to the start of the found
                // period, minus the treatment's offset within it. For example, with five years per
                // period, a treatment loaded as 7 years old sits at period -2 with offset 3, so
                // from period 0 this gives 10 - 3 = 7.
                return GetYearsSince(p, lastPeriod) - t.YearOffset;
            }
            return null;
        }

        public double GetYearsSince(int currentPeriod, int period)
        {
            // The difference of the start years the unit reports for the two periods; it is
            // positive when period lies before currentPeriod.
            return _treatmentUnit.GetYear(currentPeriod) - _treatmentUnit.GetYear(period);
        }

        public Treatment FindTreatment(int startPeriod, TreatmentType treatment, int maxPeriods)
        {
            return FindTreatment(startPeriod, treatment, maxPeriods, TreatmentType.None);
        }

        public Treatment FindTreatment(int startPeriod, TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment)
        {
            int period;
            return FindTreatment(startPeriod, treatment, maxPeriods, stopTreatment, out period);
        }

        public Treatment FindTreatment(int startPeriod, TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment, out int period)
        {
            // Uses the same walk and stop rules as Find(int, TreatmentType, int, TreatmentType),
            // but returns the treatment itself and reports the periods back through period.
            int cHistoryStartPeriod = startPeriod + cHistoryOffset;
            int end = Math.Max(-1, cHistoryStartPeriod - maxPeriods);
            int per = cHistoryStartPeriod;
            while (per > end)
            {
                for (int i = _list[per].Length - 1; i >= 0; --i)
                {
                    if (((int)_list[per][i].TreatmentType & (int)treatment) > 0)
                    {
                        period = cHistoryStartPeriod - per;
                        return _list[per][i];
                    }
                    if (((int)_list[per][i].TreatmentType & (int)stopTreatment) > 0)
                    {
                        period = -1;
                        return null;
                    }
                }
                --per;
            }
            period = -1;
            return null;
        }

        public IEnumerable<Treatment> FindAllTreatmentsOfType(TreatmentType treatmentType)
        {
            // Yields matches from every slot, history included: oldest period first, then by
            // YearOffset within a period. The query is lazy, so each period's array is read only
            // when enumeration reaches it.
            return _list.SelectMany(collection => collection
                .Where(treatment => (treatment.TreatmentType & treatmentType) > 0));
        }

        /// <summary>
        /// Find a treatment, starting at startPeriod and going back to the earliest saved treatment or the first instance of stopTreatment
        /// </summary>
        /// <param name="startPeriod">The first period of the search</param>
        /// <param name="treatment">The treatment to find</param>
        /// <param name="stopTreatment">The treatment which stops the search</param>
        /// <returns>The period with the treatment (-1 at not found or at stopTreatment)</returns>
        public int Find(int startPeriod, TreatmentType treatment, TreatmentType stopTreatment, bool databaseOrigin)
        {
            return Find(startPeriod, treatment, _list.Length, stopTreatment, databaseOrigin);
        }

        /// <summary>
        /// Find a treatment, starting at startPeriod and going back to the maxPeriods periods back or the first instance of stopTreatment
        /// </summary>
        /// <param name="startPeriod">The beginning of our search, current treatment period is 0</param>
        /// <param name="treatment">The treatment to find</param>
        /// <param name="maxPeriods">The upper boundary of the search</param>
        /// <param name="stopTreatment">The treatment which stops the search</param>
        /// <returns>The period with the treatment (-1 at not found or at stopTreatment)</returns>
        public int Find(int startPeriod, TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment, bool databaseOrigin)
        {
            // Uses the same walk as the Find without databaseOrigin, but treatments of the other
            // origin are passed over entirely, both for matching and for stopping.
            int cHistoryStartPeriod = startPeriod + cHistoryOffset;
            int end = Math.Max(-1, cHistoryStartPeriod - maxPeriods);
            int period = cHistoryStartPeriod;
            while (period > end)
            {
                for (int i = _list[period].Length - 1; i >= 0; --i)
                {
                    if (((int)_list[period][i].TreatmentType & (int)treatment) > 0 && _list[period][i].DataBaseOrigin == databaseOrigin)
                        return cHistoryStartPeriod - period;
                    if (((int)_list[period][i].TreatmentType & (int)stopTreatment) > 0 && _list[period][i].DataBaseOrigin == databaseOrigin)
                        return -1;
                }
                --period;
            }
            return -1;
        }

        /// <summary>
        /// Finds the last period with a treatment for this unit
        /// </summary>
        /// <returns>-1 if no treatment is saved</returns>
        public int LastTreatmentPeriod
        {
            get
            {
                // Returns the slot index of the latest non-empty period, which is the period plus
                // cHistoryOffset; a treatment only at period 0 gives 5. Returns -1 when every slot
                // is empty.
                for (var i = _list.Length - 1; i >= 0; i--)
                {
                    if (_list[i].Length > 0)
                        return i;
                }

                return -1;
            }
        }

        /// <summary>
        /// Searches without a stop treatment, since None shares no flags with any treatment.
        /// </summary>
        public int Find(int startPeriod, TreatmentType treatment, int maxPeriods)
        {
            return Find(startPeriod, treatment, maxPeriods, TreatmentType.None);
        }

        public int Find(int startPeriod, TreatmentType treatment, int maxPeriods, bool databaseOrigin)
        {
            return Find(startPeriod, treatment, maxPeriods, TreatmentType.None, databaseOrigin);
        }

        /// <summary>
        /// Counts from the current period back to the oldest history slot.
        /// </summary>
        public int Occurences(TreatmentType treatment, TreatmentType stopTreatment)
        {
            return Occurences(_treatmentUnit.CurrentPeriod, treatment, stopTreatment);
        }

        /// <summary>
        /// Find the number of times a treatment is found, starting at startPeriod and going back to the earliest saved treatment or the first instance of stopTreatment
        /// </summary>
        /// <param name="startPeriod">The beginning of our search, current treatment period is 0</param>
        /// <param name="treatment">The treatment to find</param>
        /// <param name="stopTreatment">The treatment which stops the search</param>
        /// <returns>The number of times the treatment was found</returns>
        public int Occurences(int startPeriod, TreatmentType treatment, TreatmentType stopTreatment)
        {
            // Counts matching treatments from startPeriod back to the oldest history slot. When a
            // stop treatment is met, treatments later in that same period are already counted and
            // the stop itself is counted if it also matches. Earlier treatments in that period,
            // and all earlier periods, are not counted.
            int occurrences = 0;

            int cHistoryStartPeriod = startPeriod + cHistoryOffset;
            int end = -1;
            int period = cHistoryStartPeriod;
            while (period > end)
            {
                for (int i = _list[period].Length - 1; i >= 0; --i)
                {
                    if (((int)_list[period][i].TreatmentType & (int)treatment) > 0)
                        occurrences++;
                    if (((int)_list[period][i].TreatmentType & (int)stopTreatment) > 0)
                    {
                        // Setting end to period + 1 makes the outer loop condition fail after the
                        // decrement below, so the whole walk ends, not only this period.
                        end = period + 1;
                        break;
                    }
                }
                --period;
            }
            return occurrences;
        }

        public TreatmentCollection Clone(TreatmentUnit cloneTreatmentUnit)
        {
            // MemberwiseClone carries over _maxPeriods. The unit reference and all arrays are then
            // replaced, so the clone shares no period array or Treatment instance with this
            // collection.
            TreatmentCollection clone = (TreatmentCollection)MemberwiseClone();
            clone._treatmentUnit = cloneTreatmentUnit;
            int colCount = _list.Length;
            clone._list = new Treatment[colCount][];
            for (int i = 0; i < colCount; ++i)
            {
                clone._list[i] = new Treatment[_list[i].Length];
                for (int j = 0; j < _list[i].Length; ++j)
                    clone._list[i][j] = new Treatment(_list[i][j]);
            }
            return clone;
        }

        /// <summary>
        /// Adds a Treatment from the DB
        /// </summary>
        /// <param name="record">The SQL record</param>
        /// <param name="dominantSpecies">If the add is a regeneration and no species is found, the default is to use the dominant species</param>
        public void Add(System.Data.IDataRecord record, SpeciesGroupCode dominantSpecies)
        {
            // Reads one inventory row by the DBCol ordinals. A null Extent becomes an intensity of
            // -1.
            TreatmentType treatmentType = (TreatmentType)record.GetInt32((int)DBCol.TreatmentTypeCode);
            int intensity = -1;
            if (!record.IsDBNull((int)DBCol.Extent))
                intensity = record.GetInt32((int)DBCol.Extent);
            int yearsSinceTreatment = record.GetInt32((int)DBCol.YearsSinceTreatment);
            // The NFI adjustment applies when the first loaded prediction unit is NFI, or
            // otherwise when the first prediction unit info is NFI. The second test also runs when
            // units are loaded but are not NFI.
            if (_treatmentUnit.IsPredictionUnitsLoaded && _treatmentUnit.PredictionUnits[0].DataOrigin == DataOrigin.NFI)
                yearsSinceTreatment = adjustNFIYearsSinceTreatment(yearsSinceTreatment);
            else if (_treatmentUnit.PredictionUnitInfos.Length != 0 && _treatmentUnit.PredictionUnitInfos[0].DataOrigin == DataOrigin.NFI)
                yearsSinceTreatment = adjustNFIYearsSinceTreatment(yearsSinceTreatment);

            
            int yearOffset;
            int period = getPeriod(yearsSinceTreatment, out yearOffset);

            SpeciesGroupCode? speciesGroupCode = null;
            // The species comes from the group column first, then from RegenerationSpecies1
            // converted to its group. For a regeneration with neither, dominantSpecies is used;
            // other treatments may end up with no species.
            if (!record.IsDBNull((int)DBCol.RegenerationSpecies))
                speciesGroupCode = (SpeciesGroupCode)record.GetInt32((int)DBCol.RegenerationSpecies);
            if (!speciesGroupCode.HasValue && !record.IsDBNull((int)DBCol.RegenerationSpecies1))
            {
                SpeciesCode speciesCode = (SpeciesCode)record.GetInt32((int)DBCol.RegenerationSpecies1);
                speciesGroupCode = SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode);
            }
            if (IsRegeneration(treatmentType) && !speciesGroupCode.HasValue)
            {
                speciesGroupCode = dominantSpecies;
            }

            // If the treatment is too long ago, do not add it, ie only historic upto 25 years (21 to 25 years ago), other are ignored
            if (period <= cHistoryOffset)
            {
                Treatment treatment = Treatment.CreateTreatmentFromDatabase(treatmentType, intensity, speciesGroupCode, yearOffset);
                // The slot counts back from period 0, not from the current period. For example, 7
                // years ago gives period 2 and slot 3, which is period -2 with offset 3.
                addTreatment(treatment, cHistoryOffset - period);
            }
        }

        public void Add(TreatmentHistoryEntity entity, SpeciesGroupCode dominantSpecies)
        {
            // A missing years value, or a type code outside TreatmentType, skips the row. A
            // missing Extent becomes -1.
            if (entity.YearsSinceTreatment == null) return;
            int yearsSinceTreatment = entity.YearsSinceTreatment.GetValueOrDefault();

            var treatmentType = entity.TreatmentTypeCode.ToValidEnumOrNull<TreatmentType>();
            if (treatmentType == null) return;
            int intensity = entity.Extent ?? -1;
            
            if (_treatmentUnit.IsPredictionUnitsLoaded && _treatmentUnit.PredictionUnits[0].DataOrigin == DataOrigin.NFI)
                yearsSinceTreatment = adjustNFIYearsSinceTreatment(yearsSinceTreatment);
            else if (_treatmentUnit.PredictionUnitInfos.Length != 0 && _treatmentUnit.PredictionUnitInfos[0].DataOrigin == DataOrigin.NFI)
                yearsSinceTreatment = adjustNFIYearsSinceTreatment(yearsSinceTreatment);


            int yearOffset;
            int period = getPeriod(yearsSinceTreatment, out yearOffset);

            // If the treatment is too long ago, do not add it, ie only historic upto 25 years (21 to 25 years ago), other are ignored
            if (period > cHistoryOffset) return;

            // Uses the same species fallback as the IDataRecord overload: the group code, then
            // RegenerationSpecies1 converted to its group, then dominantSpecies for regenerations
            // only.
            SpeciesGroupCode? speciesGroupCode = entity.RegenerationSpeciesGroup.ToValidEnumOrNull<SpeciesGroupCode>() ?? 
                        (entity.RegenerationSpecies1.ToValidEnumOrNull<SpeciesCode>() is SpeciesCode speciesCode ? SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode) : (SpeciesGroupCode?)null) ?? 
                        (IsRegeneration(treatmentType.Value) ? dominantSpecies : (SpeciesGroupCode?)null);

            Treatment treatment = Treatment.CreateTreatmentFromDatabase(treatmentType.Value, intensity, speciesGroupCode, yearOffset);
            addTreatment(treatment, cHistoryOffset - period);
        }

        public void Add(InvTreatmentHistoryEntity entity, SpeciesGroupCode dominantSpecies)
        {
            // This source carries no extent or species, so intensity is always -1 and only
            // regenerations get a species, the dominant one.
            var treatmentType = entity.TreatmentTypeCode.ToValidEnumOrNull<TreatmentType>();
            if (treatmentType == null) return;
            const int intensity = -1;
            int yearsSinceTreatment = entity.YearsSinceTreatment;
            
            if (_treatmentUnit.IsPredictionUnitsLoaded && _treatmentUnit.PredictionUnits[0].DataOrigin == DataOrigin.NFI)
                yearsSinceTreatment = adjustNFIYearsSinceTreatment(yearsSinceTreatment);
            else if (_treatmentUnit.PredictionUnitInfos.Length != 0 && _treatmentUnit.PredictionUnitInfos[0].DataOrigin == DataOrigin.NFI)
                yearsSinceTreatment = adjustNFIYearsSinceTreatment(yearsSinceTreatment);


            int yearOffset;
            int period = getPeriod(yearsSinceTreatment, out yearOffset);

            // If the treatment is too long ago, do not add it, ie only historic upto 25 years (21 to 25 years ago), other are ignored
            if (period > cHistoryOffset) return;
            
            var speciesGroupCode = (IsRegeneration(treatmentType.Value) ? dominantSpecies : (SpeciesGroupCode?)null);

            Treatment treatment = Treatment.CreateTreatmentFromDatabase(treatmentType.Value, intensity, speciesGroupCode, yearOffset);
            addTreatment(treatment, cHistoryOffset - period);
        }



        /// <summary>
        /// Takes the years since treatment as given, with no NFI adjustment. Anything that falls
        /// beyond period -5, more than 25 years back, is dropped.
        /// </summary>
        public void AddHistoricTreatment(TreatmentType treatmentType, int extent, SpeciesGroupCode? species, int yearsSinceTreatment)
        {
            int yearOffset;
            int period = getPeriod(yearsSinceTreatment, out yearOffset);

            // If the treatment is too long ago, do not add it, ie only historic upto 25 years (21 to 25 years ago), other are ignored
            if (period <= cHistoryOffset)
            {
                Treatment treatment = Treatment.CreateTreatmentFromDatabase(treatmentType, extent, species, yearOffset);
                addTreatment(treatment, cHistoryOffset - period);
            }
        }

        /// <summary>
        /// Merges the prediction unit's previous treatments for periods 0 to -4 into the matching
        /// slots. Each one is cloned and added only if this collection does not already hold one
        /// with the same type and YearOffset. Period -5 is not copied.
        /// </summary>
        internal void CopyHistoricTreatments(PredictionUnit predictionUnit)
        {
            int period = 0;
            while (period > TreatmentCollection.MaxHistory)
            {
                int hPeriod = period + cHistoryOffset;
                foreach (var t in predictionUnit.PreviousTreatments[period].ToList())
                {
                    bool found = false;
                    //Exact check of treatment type and year is required, else the correct fertilization could be left out (also is yearOffset is an integer and will never be different of existing treatment), and the fertilization could occur within less than 5 years after last check
                    
                    foreach (var t2 in _list[hPeriod])
                        if (t2.TreatmentType == t.TreatmentType && t2.YearOffset == t.YearOffset)
                        {
                            found = true;
                            break;
                        }
                    if (!found)
                    {
                        addTreatment(t.Clone(), hPeriod);
                    }
                }
                --period;
            }
        }


        /// <summary>
        /// Converts years since treatment into whole periods back from period 0, rounded up, plus
        /// the year offset inside that period measured from its start. Examples: 0 gives period 0,
        /// offset 0; 7 gives period 2, offset 10 - 7 = 3; 25 gives period 5, offset 0; 26 gives
        /// period 6, which the callers drop.
        /// </summary>
        private int getPeriod(int yearsSinceTreatment, out int yearOffset)
        {
            // Adding 4 before dividing rounds up for non-negative input. The divisor must stay
            // equal to cYearsPerPeriod so the offset falls within 0 to 4.
            int period = (yearsSinceTreatment + 4) / 5; // Round up
            yearOffset = period * cYearsPerPeriod - yearsSinceTreatment;
            return period;
        }

        // Only the year to NFI time field trial was measured is given (used to be a year intervall)
        private int adjustNFIYearsSinceTreatment(int yearsSinceTreatment)
        {
            // Maps NFI years into the buckets used for historic treatments: 0 to 3 pass through, 4
            // and 5 become 4, 6 to 10 become 8, and 11 to 25 become 18. After getPeriod, 4 lands
            // at period 1 offset 1, 8 at period 2 offset 2, and 18 at period 4 offset 2.
            if (yearsSinceTreatment == 0)
                return 0;
            if (yearsSinceTreatment == 1)
                return 1;
            if (yearsSinceTreatment == 2)
                return 2;
            if (yearsSinceTreatment == 3)
                return 3;
            if (yearsSinceTreatment <= 5)
                return 4;
            if (yearsSinceTreatment <= 10)
                return 8;
            if (yearsSinceTreatment <= 25)
                return 18;
            
            // Values above 25 have no bucket and stop the load with an exception.
            throw new ApplicationException(string.Format("Historic treatment for NFI data has unexpected value ({0}) for YearsSinceTreatment", yearsSinceTreatment));
        }

        /// <summary>
        /// Points the collection at another unit without touching stored treatments. CurrentPeriod,
        /// year lookups and the CheckerboardColor of later additions then come from the new unit.
        /// </summary>
        internal TreatmentUnit TreatmentUnit
        {
            set
            {
                _treatmentUnit = value;
            }
        }

        /// <summary>
        /// From newPeriod up to the last simulation period, drops every treatment not of database
        /// origin and keeps the database ones in YearOffset order. Periods before newPeriod are
        /// left as they are.
        /// </summary>
        internal void Back(int newPeriod)
        {
            int prevPeriod = _maxPeriods + cHistoryOffset;
            int period = newPeriod + cHistoryOffset;
            while (period < prevPeriod)
            {
                if (_list[period].Length > 0)
                {
                    System.Collections.ArrayList newTreatments = new System.Collections.ArrayList();
                    for (int j = 0; j < _list[period].Length; ++j)
                    {
                        if (_list[period][j].DataBaseOrigin)
                        {
                            Treatment t = _list[period][j];
                            newTreatments.Add(t);
                        }
                    }
                    _list[period] = new Treatment[0];
                    for (int j = 0; j < newTreatments.Count; ++j)
                        addTreatment((Treatment)newTreatments[j], period);
                    newTreatments.Clear();
                }
                ++period;
            }
        }

        /// <summary>
        /// Resizes the slot array to maxPeriod + cHistoryOffset and keeps the existing slots.
        /// Array.Resize leaves new slots null, so the loop fills them with empty arrays.
        /// </summary>
        internal void IncreaseMaxPeriod(int maxPeriod)
        {
            _maxPeriods = maxPeriod;
            Array.Resize(ref _list, _maxPeriods + cHistoryOffset);
            for (int i = 0; i < _maxPeriods + cHistoryOffset; ++i)
                if (_list[i] == null)
                    _list[i] = new Treatment[0];
        }

        /// <summary>
        /// Inserts t into the period's array so YearOffset stays ascending, placing it after any
        /// treatments with an equal or smaller offset. This relies on the array already being
        /// sorted, which holds because every insertion in this class goes through here.
        /// </summary>
        private void addTreatment(Treatment t, int index)
        {
            // Every stored treatment takes the unit's CheckerboardColor, including treatments
            // re-added when a period is rebuilt.
            t.CheckerboardColor = _treatmentUnit.CheckerboardColor;
            Treatment[] treatments = _list[index];
            if (treatments.Length == 0)
            {
                _list[index] = new Treatment[] {t};
                return;
            }

            Treatment[] newTreatments = new Treatment[treatments.Length + 1];
            newTreatments[0] = t;
            for (int i = 0; i < treatments.Length; ++i)
            {
                // While existing entries are not larger than t, t is pushed one step further
                // right; the first larger entry and all after it shift right by one. Example:
                // offsets 1, 3, 5 with t at 3 give 1, 3, t, 5. With t at 0 nothing is smaller, so
                // t stays at index 0.
                if (treatments[i].YearOffset <= t.YearOffset)
                {
                    newTreatments[i] = treatments[i];
                    newTreatments[i+1] = t;
                }
                else
                {
                    newTreatments[i + 1] = treatments[i];
                }
            }
            // A new array replaces the old one instead of growing it in place.
            _list[index] = newTreatments;
        }

        /// <summary>
        /// Number of simulation periods; _list holds this many slots plus cHistoryOffset.
        /// </summary>
        private int _maxPeriods;
        private TreatmentUnit _treatmentUnit;

        /// <summary>
        /// Number of history slots in front of period 0; adding it to a period gives the slot
        /// index.
        /// </summary>
        private const int cHistoryOffset = 5;
        /// <summary>
        /// Length of a period in years, used by getPeriod to compute the offset.
        /// </summary>
        private const int cYearsPerPeriod = 5;
        /// <summary>
        /// One array of treatments per slot. After construction or IncreaseMaxPeriod no slot is
        /// null, and each array is sorted by ascending YearOffset.
        /// </summary>
        private Treatment[][] _list;       
    }
}
