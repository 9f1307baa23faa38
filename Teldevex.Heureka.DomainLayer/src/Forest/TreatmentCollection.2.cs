/*
 * Keeps the treatments of one treatment unit in a jagged array with one slot per period, and five
 * history slots placed before period 0. Every insertion goes through addTreatment, which keeps
 * each slot ordered by YearOffset and stamps the unit's checkerboard colour. Treatments come from
 * database rows, from historic year counts, from a prediction unit's previous treatments, or from
 * calls that add to the current period. Searches walk backwards from a start period, newest
 * entries first, and may halt at a stop type. Instance members that use the current period read it
 * from the owning TreatmentUnit, so that unit must be set first; static flag masks and predicates
 * classify TreatmentType values.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	#region Class TreatmentCollection
	public class TreatmentCollection
	{
		/// <summary>
		/// Number of simulated periods; the array holds this many slots plus the five history
		/// slots.
		/// </summary>
		private int _maxPeriods;
		private TreatmentUnit _treatmentUnit;

		/// <summary>
		/// True when the two flag values share at least one bit, so a combined mask such as Felling
		/// matches any one of its members.
		/// </summary>
		public static bool IsOfTreatmentType(TreatmentType checkVal, TreatmentType targetVal)
		{
			return ((checkVal & targetVal) > 0);
		}

        /// <summary>
        /// True when checkVal shares a bit with any of the given masks; an empty params array gives
        /// false.
        /// </summary>
        public static bool IsOfTreatmentType(TreatmentType checkVal, params TreatmentType[] targetVal)
        {
            return targetVal.Any(val => ((checkVal & val) > 0));
        }
        
		/// <summary>
		/// The treatment types listed here are a fixed subset of the enum; it omits, for example,
		/// OtherFelling, Ditching, Pruning and Fencing.
		/// </summary>
		public static TreatmentType[] SimulatedTreatmentTypes = new TreatmentType[] { TreatmentType.None, TreatmentType.Planting, TreatmentType.Cleaning,
			TreatmentType.Thinning, TreatmentType.FinalFelling, TreatmentType.SoilPreparation, TreatmentType.Fertilization, TreatmentType.Selection,
			TreatmentType.Burning, TreatmentType.NaturalRegeneration, TreatmentType.Sowing, TreatmentType.FinalFellingSeedTrees,
			TreatmentType.RemovalOfOverstorey, TreatmentType.NatureConservationUnderstoreyCleaning };

		/// <summary>
		/// Column order here must match the DBCol ordinals used by Add(IDataRecord, ...).
		/// </summary>
		internal static readonly string SqlSelectTreatmentHistory = "SELECT ReferenceUnitGUID, TreatmentTypeCode, YearsSinceTreatment, Extent, RegenerationSpeciesGroup, RegenerationSpecies1, RegenerationSpecies2, RegenerationSpecies3 FROM TreatmentHistory";

		[Obsolete]
		internal static readonly string SqlSelectInvTreatmentHistory =
			" SELECT InvTreatmentHistory.[ReferenceUnitGUID], InvTreatmentHistory.[TreatmentTypeCode],  InvTreatmentHistory.[YearsSinceTreatment], NULL AS Extent  FROM InvTreatmentHistory ";

		/// <summary>
		/// Ordinals into the treatment history query; RegenerationSpecies reads the
		/// RegenerationSpeciesGroup column.
		/// </summary>
		public enum DBCol
		{
			ReferenceUnitGuid = 0,
			TreatmentTypeCode = 1,
			YearsSinceTreatment = 2,
			Extent = 3,
			RegenerationSpecies = 4,
			RegenerationSpecies1 = 5,
			RegenerationSpecies2 = 6,
			RegenerationSpecies3 = 7
		};

		/// <summary>
		/// Combined flag masks; each Is... predicate below tests the same bits as the constant of
		/// the matching name.
		/// </summary>
		public const TreatmentType Any = TreatmentType.Planting | TreatmentType.Cleaning | TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.SoilPreparation | TreatmentType.Fertilization | TreatmentType.OtherFelling
			| TreatmentType.Ditching | TreatmentType.Selection | TreatmentType.Burning | TreatmentType.Pruning | TreatmentType.Fencing
			| TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey 
			| TreatmentType.ClosingDitch | TreatmentType.StumpExtraction | TreatmentType.HarvestResiduesExtraction | TreatmentType.NatureConservationUnderstoreyCleaning;
		public const TreatmentType Regeneration = TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration;
		public const TreatmentType Thinning = TreatmentType.Thinning | TreatmentType.Selection;
		public const TreatmentType Cleaning = TreatmentType.Cleaning | TreatmentType.NatureConservationUnderstoreyCleaning;
		public const TreatmentType SoilPreparation = TreatmentType.SoilPreparation | TreatmentType.Burning;
		public const TreatmentType SoilTreatments = TreatmentType.SoilPreparation | TreatmentType.Ditching | TreatmentType.Burning | TreatmentType.ClosingDitch;
		public const TreatmentType Felling = TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees 
			| TreatmentType.RemovalOfOverstorey;

		public const TreatmentType Extraction = TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees 
			| TreatmentType.RemovalOfOverstorey | TreatmentType.StumpExtraction | TreatmentType.HarvestResiduesExtraction;

		public const TreatmentType FinalFelling = TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees;

		/// <summary>
		/// Earliest addressable period, equal to minus the history slot count.
		/// </summary>
		public const int MaxHistory = -5;

		/// <summary>
		/// Builds maxPeriods + 5 empty slots, so indexing and searching never meet a null slot.
		/// </summary>
		public TreatmentCollection(TreatmentUnit treatmentUnit, int maxPeriods)
		{
			_treatmentUnit = treatmentUnit;
			_maxPeriods = maxPeriods;
			// For example, maxPeriods 20 gives 25 slots covering periods -5 through 19.
			int len = maxPeriods + cHistoryOffset;
			_list = new Treatment[len][];
			for (int i = 0; i < len; i++)
			{
				_list[i] = new Treatment[0];
			}
		}

		public static bool IsThinning(TreatmentType type)
		{
			return (type & (TreatmentType.Thinning | TreatmentType.Selection)) != 0;
		}

		public static bool IsFinalFelling(TreatmentType type)
		{
			return (type & (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees)) != 0;
		}

		public static bool IsRegeneration(TreatmentType type)
		{
			return (type & (TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration)) != 0;
		}

		public static bool IsFelling(TreatmentType type)
		{
			return (type & (TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey)) != 0;
		}

		public static bool IsSoilPreparation(TreatmentType type)
		{
			return (type & (TreatmentType.SoilPreparation | TreatmentType.Burning)) != 0;
		}

		public static bool IsSoilTreatment(TreatmentType type)
		{
			return (type & (TreatmentType.SoilPreparation | TreatmentType.Ditching | TreatmentType.Burning | TreatmentType.ClosingDitch)) != 0;
		}

		public static bool IsExtraction(TreatmentType type)
		{
			return (type & (TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey 
				| TreatmentType.StumpExtraction | TreatmentType.HarvestResiduesExtraction)) != 0;
		}

		/// <summary>
		/// Takes a period, not an array index; valid periods run from -5 to MaxPeriods - 1, and
		/// anything outside throws.
		/// </summary>
		public Treatment[] this[int index]
		{
			get { return (_list[index + cHistoryOffset]); }
		}

		/// <summary>
		/// Includes the five history slots, so this is MaxPeriods + 5.
		/// </summary>
		public int Count
		{
			get { return _list.Length; }
		}

		public int MaxPeriods
		{
			get { return _maxPeriods; }
		}

		public int CurrentPeriod
		{
			get { return _treatmentUnit.CurrentPeriod; }
		}

		internal TreatmentUnit TreatmentUnit
		{
			set { _treatmentUnit = value; }
		}

		/// <summary>
		/// Adds the treatment to the unit's current period, inserted in YearOffset order.
		/// </summary>
		public void Add(Treatment treatment)
		{
			addTreatment(treatment, _treatmentUnit.CurrentPeriod + cHistoryOffset);
		}

		public void ClearTreatments()
		{
			_list[_treatmentUnit.CurrentPeriod + cHistoryOffset] = new Treatment[0];
		}

		/// <summary>
		/// Empties periods 0 onward; the five history slots keep their treatments.
		/// </summary>
		public void ClearAllTreatments()
		{
			for (int i = 0; i < _list.Length - cHistoryOffset; ++i)
			{
				_list[i + cHistoryOffset] = new Treatment[0];
			}
		}

		/// <summary>
		/// Rebuilds the period's slot, keeping every non-fertilization treatment and only those
		/// fertilizations that fail the intensity test below.
		/// </summary>
		public void ClearFertilizationTreatments(int period, bool intensive)
		{
			int i = period + cHistoryOffset;
			if (_list[i].Length > 0)
			{
				ArrayList add = new ArrayList();
				for (int j = 0; j < _list[i].Length; ++j)
				{
					Treatment t = _list[i][j];
					if (t.TreatmentType == TreatmentType.Fertilization)
					{
						// A fertilization with no details is kept when intensive is true and
						// removed when it is false; one with details is kept only if its Intensive
						// flag differs from the argument.
						if (t.FertilizationDetails == null & intensive) // Natural fertilization treatments were unspecified before inclusion of nat fert functions - assumed to be intensive
						{
							add.Add(t);
						}
						else if (t.FertilizationDetails != null && t.FertilizationDetails.Intensive != intensive)
						{
							add.Add(t);
						}
					}
					else
					{
						add.Add(t);
					}
				}
				// Kept treatments are added back one by one through addTreatment, which sorts them
				// again and refreshes their checkerboard colour.
				_list[i] = new Treatment[0];
				for (int j = 0; j < add.Count; ++j)
				{
					addTreatment((Treatment)add[j], i);
				}
				add.Clear();
			}
		}

		/// <summary>
		/// A period is added once per matching treatment, so a period with two matches appears
		/// twice; the search runs forward from startPeriod up to the unit's current period
		/// inclusive.
		/// </summary>
		public static List<int> GetTreatmentPeriods(TreatmentUnit tUnit, int startPeriod, TreatmentType treatmentType)
		{
			List<int> treatmentPeriods = new List<int>();            
			for(int i=startPeriod;i<=tUnit.CurrentPeriod;i++)
			{
				foreach (Treatment t in tUnit.Treatments[i])
				{
					if ((t.TreatmentType & treatmentType) != 0)
					{
						treatmentPeriods.Add(i);
					}
				}
			}
			return treatmentPeriods;
		}

		/// <summary>
		/// Removes fertilizations lying within noOfYears before the first final felling in
		/// periodFF, walking back through periods until one starts before that window. It returns
		/// the lowest period in which something was removed, or periodFF if nothing was.
		/// </summary>
		public int ClearFertilizationsAtFinalFelling(int periodFF, bool intensive, double noOfYears)
		{
			int latestPeriod = periodFF;
			int index = periodFF + cHistoryOffset;

			double yearFF = -1;
			//Find the year of the final felling
			for (int i = 0; i < _list[index].Length; ++i)
			{
				// The felling year is the period's start year plus the felling's YearOffset within
				// the period.
				if ((int)(_list[index][i].TreatmentType & (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees)) > 0)
				{
					yearFF = _treatmentUnit.GetYear(periodFF) + _list[index][i].YearOffset;
					break;
				}
			}
			// When periodFF has no final felling there is no window, so nothing is removed.
			if (yearFF == -1) //No final felling found (shouldn't happen)
			{
				return latestPeriod;
			}

			// The walk stops at index 5, so history slots are never edited.
			for (int period = index; period >= cHistoryOffset; --period)
			{
				double year = _treatmentUnit.GetYear(period - cHistoryOffset);
				// For example, with yearFF 2040 and noOfYears 10, the walk stops at the first
				// period whose start year is before 2030.
				if (year < yearFF - noOfYears)
				{
					return latestPeriod;
				}
				if (_list[period].Length > 0)
				{
					ArrayList add = new ArrayList();
					for (int i = 0; i < _list[period].Length; ++i)
					{
						Treatment t = _list[period][i];
						// A fertilization inside the window goes through the same keep rule as
						// ClearFertilizationTreatments; one before the window is always kept.
						if (t.TreatmentType == TreatmentType.Fertilization && (t.YearOffset + year) >= yearFF - noOfYears)
						{
							if (t.FertilizationDetails == null & intensive) // Natural fertilization treatments were unspecified before inclusion of nat fert functions - assumed to be intensive
							{
								add.Add(t);
							}
							else if (t.FertilizationDetails != null && t.FertilizationDetails.Intensive != intensive)
							{
								add.Add(t);
							}
						}
						else
						{
							add.Add(t);
						}
					}
					// A shorter kept list means something was removed here; because the walk goes
					// backwards, the last such period wins.
					if(add.Count != _list[period].Length)
					{
						latestPeriod = period - cHistoryOffset;
					}
					_list[period] = new Treatment[0];
					for (int i = 0; i < add.Count; ++i)
					{
						addTreatment((Treatment)add[i], period);
					}
					add.Clear();
				}
			}
			return latestPeriod;
		}

		public void Add(int period, Treatment treatment)
		{
			addTreatment(treatment, period + cHistoryOffset);
		}

		/// <summary>
		/// Searches all slots back from the current period with no stop type and returns the
		/// periods elapsed, or -1.
		/// </summary>
		public int Find(TreatmentType treatment)
		{
			return Find(_treatmentUnit.CurrentPeriod, treatment, _list.Length, TreatmentType.None);
		}

		public Treatment FindTreatment(TreatmentType treatment)
        {
	        int dummy;
	        return FindTreatment(_treatmentUnit.CurrentPeriod, treatment, _list.Length, TreatmentType.None, out dummy);
        }

		public Treatment FindTreatment(TreatmentType treatment, out int period)
        {
	        return FindTreatment(_treatmentUnit.CurrentPeriod, treatment, _list.Length, TreatmentType.None, out period);
        }

		public int Find(TreatmentType treatment, bool databaseOrigin)
		{
			return Find(_treatmentUnit.CurrentPeriod, treatment, _list.Length, TreatmentType.None, databaseOrigin);
		}

		public int Find(TreatmentType treatment, int maxPeriods, bool databaseOrigin)
		{
			return Find(_treatmentUnit.CurrentPeriod, treatment, maxPeriods, TreatmentType.None, databaseOrigin);
		}

		public int Find(TreatmentType treatment, int maxPeriods)
		{
			return Find(_treatmentUnit.CurrentPeriod, treatment, maxPeriods, TreatmentType.None);
		}

		public int Find(int startPeriod, TreatmentType treatment)
		{
			return Find(startPeriod, treatment, _list.Length, TreatmentType.None);
		}

		public int Find(int startPeriod, TreatmentType treatment, TreatmentType stopTreatment)
		{
			return Find(startPeriod, treatment, _list.Length, stopTreatment);
		}

		public int Find(TreatmentType treatment, TreatmentType stopTreatment, bool databaseOrigin)
		{
			return Find(_treatmentUnit.CurrentPeriod, treatment, _list.Length, stopTreatment, databaseOrigin);
		}

		public int Find(TreatmentType treatment, TreatmentType stopTreatment)
		{
			return Find(_treatmentUnit.CurrentPeriod, treatment, _list.Length, stopTreatment);
		}

		public int Find(TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment)
		{
			return Find(_treatmentUnit.CurrentPeriod, treatment, maxPeriods, stopTreatment);
		}

		/// <returns>Number of periods since this treatment or -1 if it is not defined.</returns>
		public int Find(int startPeriod, TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment)
		{
			// Scans at most maxPeriods slots, the start slot included, and never goes below index
			// 0. Within a slot it reads the highest YearOffset first, and checks for a match
			// before the stop test on the same entry. For example, start 2 with a match in period
			// 0 returns 2.
			int i = startPeriod + cHistoryOffset;
			int to = Math.Max(-1, i - maxPeriods);
			for (int period = i; period > to; --period)
			{
				for (int j = _list[period].Length - 1; j >= 0; --j)
				{
					var tTypeMask = (int)_list[period][j].TreatmentType;
					if ((tTypeMask & (int)treatment) > 0)
					{
						return i - period;
					}
					if ((tTypeMask & (int)stopTreatment) > 0)
					{
						return -1;
					}
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Like Find, but searches without a slot limit. When the sought type is exactly
		/// Fertilization, it skips fertilizations marked intensive and keeps looking past them.
		/// </summary>
		private int findTreatmentNoIntensive(TreatmentType treatmentType, TreatmentType? stopTreatment, int period, out Treatment tOut)
		{
			int currentPeriod = period + cHistoryOffset;
			// Start with current period and work backwards until our sought treatment is found or a stop treatment is reached
			for (int per = currentPeriod; per >= 0; --per)
			{
				for (int t = _list[per].Length - 1; t >= 0; --t)
				{ 
					Treatment curTreat = _list[per][t];
					if (IsOfTreatmentType(curTreat.TreatmentType, treatmentType))
					{
						// Fertilizations without details count as non-intensive here.
						if (treatmentType != TreatmentType.Fertilization || curTreat.FertilizationDetails == null || !curTreat.FertilizationDetails.Intensive)
						{
							tOut = curTreat;
							return currentPeriod - per;
						}
					}
					if (stopTreatment != null && IsOfTreatmentType(curTreat.TreatmentType, stopTreatment.Value))
					{
						tOut = null;
						return -1;
					}
				}
			}

			tOut = null;
			return -1;
		}

		/// <summary>
		/// Defaults to the current period; null means no matching treatment was found before the
		/// stop type or the oldest history slot.
		/// </summary>
		public double? GetYearsSinceLastTreatment(TreatmentType type, TreatmentType? stopTreatment = null, int? period = null)
		{
			if (period == null)
			{
				period = _treatmentUnit.CurrentPeriod;
			}
			Treatment t;
			var tDist = findTreatmentNoIntensive(type, stopTreatment, period.Value, out t);
			if (tDist >= 0)
			{
				// For example, a treatment found one period back whose period started 5 years
				// earlier, with YearOffset 2, gives 5 - 2 = 3 years.
				return GetYearsSince(period.Value, period.Value - tDist) - t.YearOffset;
			}
			return null;
		}

		/// <summary>
		/// Difference between the start years of two periods, as the treatment unit reports them.
		/// </summary>
		public double GetYearsSince(int currentPeriod, int period)
		{
			return _treatmentUnit.GetYear(currentPeriod) - _treatmentUnit.GetYear(period);
		}

		/// <returns>The treatment found or null if it is not defined.</returns>
		public Treatment FindTreatment(int startPeriod, TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment)
		{
			// Uses the same walk and match-before-stop order as Find, but returns the Treatment
			// itself.
			int period;
			return FindTreatment(startPeriod, treatment, maxPeriods, stopTreatment, out period);
		}

		/// <returns>The treatment found or null if it is not defined; period gets the number of periods since it or -1.</returns>
		public Treatment FindTreatment(int startPeriod, TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment, out int period)
		{
			// Same bounds as Find: at most maxPeriods slots back from the start, never below index
			// 0.
			int i = startPeriod + cHistoryOffset;
			int to = Math.Max(-1, i - maxPeriods);
			for (int j = i; j > to; --j)
			{
				for (int k = _list[j].Length - 1; k >= 0; --k)
				{
					if (((int)_list[j][k].TreatmentType & (int)treatment) > 0)
					{
						period = i - j;
						return (_list[j][k]);
					}
					if (((int)_list[j][k].TreatmentType & (int)stopTreatment) > 0)
					{
						period = -1;
						return null;
					}
				}
			}
			period = -1;
			return null;
        }

		/// <summary>
		/// Includes history slots and yields results in array order, oldest period first.
		/// </summary>
		public IEnumerable<Treatment> FindAllTreatmentsOfType(TreatmentType treatmentType)
		{
			return _list.SelectMany(collection => collection.Where(treatment => (treatment.TreatmentType & treatmentType) > 0));
		}

		/// <returns>Number of periods since this treatment or -1 if it is not defined.</returns>
		public int Find(int startPeriod, TreatmentType treatment, TreatmentType stopTreatment, bool databaseOrigin)
		{
			return Find(startPeriod, treatment, _list.Length, stopTreatment, databaseOrigin);
		}

		/// <returns>Number of periods since this treatment or -1 if it is not defined.</returns>
		public int Find(int startPeriod, TreatmentType treatment, int maxPeriods, TreatmentType stopTreatment, bool databaseOrigin)
		{
			// Only treatments whose DataBaseOrigin equals the argument count, both as a match and
			// as a stop.
			int i = startPeriod + cHistoryOffset;
			int to = Math.Max(-1, i - maxPeriods);
			for (int period = i; period > to; --period)
			{
				for (int j = _list[period].Length - 1; j >= 0; --j)
				{
					var tTypeMask = (int)_list[period][j].TreatmentType;
					if ((tTypeMask & (int)treatment) > 0 && _list[period][j].DataBaseOrigin == databaseOrigin)
					{
						return i - period;
					}
					if ((tTypeMask & (int)stopTreatment) > 0 && _list[period][j].DataBaseOrigin == databaseOrigin)
					{
						return -1;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the raw array index of the last non-empty slot, which is the period plus 5, or
		/// -1 when every slot is empty.
		/// </summary>
		public int LastTreatmentPeriod
		{
			get
			{
				for (int i = _list.Length - 1; i >= 0; --i)
				{
					if (_list[i].Length > 0)
					{
						return i;
					}
				}
				return -1;
			}
		}

		public int Find(int startPeriod, TreatmentType treatment, int maxPeriods)
		{
			return Find(startPeriod, treatment, maxPeriods, TreatmentType.None);
		}

		public int Find(int startPeriod, TreatmentType treatment, int maxPeriods, bool databaseOrigin)
		{
			return Find(startPeriod, treatment, maxPeriods, TreatmentType.None, databaseOrigin);
		}

		/// <summary>
		/// Counts matching treatments from the current period back to the first stop type met.
		/// </summary>
		public int Occurences(TreatmentType treatment, TreatmentType stopTreatment)
		{
			return Occurences(_treatmentUnit.CurrentPeriod, treatment, stopTreatment);
		}

		/// <summary>
		/// Counts every matching entry, walking back through periods, until the period holding the
		/// first stop entry found.
		/// </summary>
		public int Occurences(int startPeriod, TreatmentType treatment, TreatmentType stopTreatment)
		{
			int count = 0;
			int i = startPeriod + cHistoryOffset;
			int to = -1;
			for (int period = i; period > to; --period)
			{
				for (int j = _list[period].Length - 1; j >= 0; --j)
				{
					if (((int)_list[period][j].TreatmentType & (int)treatment) > 0)
					{
						++count;
					}
					var tTypeMask = (int)_list[period][j].TreatmentType;
					if ((tTypeMask & (int)stopTreatment) > 0)
					{
						// Setting the bound to period + 1 ends the outer loop after this slot. The
						// break skips this slot's entries with lower YearOffset, though entries
						// already read here, including the stop entry itself if it matches, are
						// counted.
						to = period + 1;
						break;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// MemberwiseClone carries over _maxPeriods. The slot arrays are rebuilt, each treatment is
		/// copied through its copy constructor, and the clone is bound to the given unit.
		/// </summary>
		public TreatmentCollection Clone(TreatmentUnit cloneTreatmentUnit)
		{
			TreatmentCollection tc = (TreatmentCollection)MemberwiseClone();
			tc._treatmentUnit = cloneTreatmentUnit;
			int length = _list.Length;
			tc._list = new Treatment[length][];
			for (int i = 0; i < length; ++i)
			{
				tc._list[i] = new Treatment[_list[i].Length];
				for (int j = 0; j < _list[i].Length; ++j)
				{
					tc._list[i][j] = new Treatment(_list[i][j]);
				}
			}
			return tc;
		}

		/// <summary>
		/// Reads one history row laid out as in SqlSelectTreatmentHistory. It maps
		/// YearsSinceTreatment to a history slot and a YearOffset. Rows more than 25 years back are
		/// dropped.
		/// </summary>
		public void Add(IDataRecord record, SpeciesGroupCode dominantSpecies)
		{
			// A NULL Extent is stored as -1.
			TreatmentType treatmentType = (TreatmentType)record.GetInt32((int)DBCol.TreatmentTypeCode);
			int extent = -1;
			if (!record.IsDBNull((int)DBCol.Extent))
				extent = record.GetInt32((int)DBCol.Extent);

            int yearsSinceTreatment = record.GetInt32((int)DBCol.YearsSinceTreatment);
            // NFI origin is read from the first loaded prediction unit or, if none are loaded,
            // from the first prediction unit info; NFI year counts are then put into fixed year
            // classes.
            if (_treatmentUnit.IsPredictionUnitsLoaded && (_treatmentUnit.PredictionUnits[0].DataOrigin == DataOrigin.NFI))
            {
                yearsSinceTreatment = adjustNFIYearsSinceTreatment(yearsSinceTreatment);
            }
            else if (_treatmentUnit.PredictionUnitInfos.Length > 0 && _treatmentUnit.PredictionUnitInfos[0].DataOrigin == DataOrigin.NFI)
            {
                yearsSinceTreatment = adjustNFIYearsSinceTreatment(yearsSinceTreatment);
            }
            
            int yearOffset;
			int t = getPeriod(yearsSinceTreatment, out yearOffset);
			// The species group column takes precedence; otherwise the first species column is
			// converted to its group.
			SpeciesGroupCode? species = null;
			if (!record.IsDBNull((int)DBCol.RegenerationSpecies))
			{
				species = (SpeciesGroupCode)record.GetInt32((int)DBCol.RegenerationSpecies);
			}
			else if (!record.IsDBNull((int)DBCol.RegenerationSpecies1))
			{
				SpeciesCode specCode = (SpeciesCode)record.GetInt32((int)DBCol.RegenerationSpecies1);
				species = SpeciesCodeConverter.GetSpeciesGroupCode(specCode);
			}

			// Regeneration records without a species fall back to the stand's dominant species.
			if (IsRegeneration(treatmentType) && !species.HasValue)
			{
				species = dominantSpecies;
			}

			// For example, 7 years gives t = 2 and YearOffset 3, so the treatment goes to index 3,
			// which is period -2.
			if (t <= cHistoryOffset)
			{
				Treatment treatment = Treatment.CreateTreatmentFromDatabase(treatmentType, extent, species, yearOffset);
				addTreatment(treatment, cHistoryOffset - t);
			}
		}

		/// <summary>
		/// Same placement rule as Add(IDataRecord, ...) but with values passed in directly, without
		/// NFI adjustment or species fallback.
		/// </summary>
		public void AddHistoricTreatment(TreatmentType treatmentType, int extent, SpeciesGroupCode? species, int yearsSinceTreatment)
		{
			int yearOffset;
			int t = getPeriod(yearsSinceTreatment, out yearOffset);
			if (t <= cHistoryOffset)
			{
				Treatment treatment = Treatment.CreateTreatmentFromDatabase(treatmentType, extent, species, yearOffset);
				addTreatment(treatment, cHistoryOffset - t);
			}
		}

		/// <summary>
		/// Prior to calling this there needs to have been created enough periods to hold the treatmentHistory
		/// </summary>
		/// <param name="predictionUnit"></param>
		internal void CopyHistoricTreatments(PredictionUnit predictionUnit)
		{
			// Copies periods 0 down to -4, which are indexes 5 to 1; period -5 is not copied.
			for (int p = 0; p > -cHistoryOffset; --p)
			{
				int index = p + cHistoryOffset;
				foreach(var treatment in predictionUnit.PreviousTreatments[p].ToList())
				{
					bool exists = false;
					for (int i = 0; i < _list[index].Length; ++i)
					{
						Treatment t = _list[index][i];
						// A treatment already present with the same type and YearOffset is treated
						// as a duplicate and is not copied again.
						if (t.TreatmentType == treatment.TreatmentType &&
							t.YearOffset == treatment.YearOffset)
						{
							exists = true;
							break;
						}
					}
					if (!exists)
					{
						Treatment clonedTreatment = treatment.Clone();
						addTreatment(clonedTreatment, index);
					}
				}
			}
		}

		/// <param name="yearsSinceTreatment"></param>
		/// <param name="yearOffset">defined back in time positive from start of period</param>
		/// <returns></returns>
		private int getPeriod(int yearsSinceTreatment, out int yearOffset)
		{
			// Rounds up to whole five-year steps: 0 years gives period 0 and offset 0, 1 year
			// gives period 1 and offset 4, and 25 years gives period 5 and offset 0. The result
			// satisfies period * 5 - yearOffset = yearsSinceTreatment.
			int period = (yearsSinceTreatment + cHistoryOffset - 1) / cHistoryOffset;
			yearOffset = period * cHistoryOffset - yearsSinceTreatment;
			return period;
		}

        /// <summary>
        /// Puts NFI year counts into classes: 0 to 3 are kept, 4 to 5 become 4, 6 to 10 become 8,
        /// and 11 to 25 become 18.
        /// </summary>
        private int adjustNFIYearsSinceTreatment(int yearsSinceTreatment)
        {
            //NFIApproach
            // 0 --> Year -0   
            // 1 --> Year -1
            // 2 --> Year -2
            // 3 --> Year -3
            // 4-5 --> Year -4
            // 6-10 --> Year -8
            // 11-25 --> -18

            switch (yearsSinceTreatment)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                default:
                    if (yearsSinceTreatment <= 5)
                    {
                        return 4;
                    }
                    if (yearsSinceTreatment <= 10)
                    {
                        return 8;
                    }
                    if (yearsSinceTreatment <= 25)
                    {
                        return 18;
                    }
                    // Values above 25 are rejected rather than placed beyond the history window.
                    throw new ApplicationException(String.Format("Historic treatment for NFI data has unexpected value ({0}) for YearsSinceTreatment", yearsSinceTreatment));
            }
        }

		/// <summary>
		/// From newPeriod to the end of the array, removes every treatment not loaded from the
		/// database, so later periods can be simulated again.
		/// </summary>
		internal void Back(int newPeriod)
		{
			int oldEnd = _maxPeriods + cHistoryOffset;
			for (int per = newPeriod + cHistoryOffset; per < oldEnd; ++per)
			{
				if (_list[per].Length > 0)
				{
					ArrayList add = new ArrayList();
					for (int j = 0; j < _list[per].Length; ++j)
					{
						// Only database treatments survive; they are added back sorted and with
						// the current checkerboard colour.
						if (_list[per][j].DataBaseOrigin)
						{
							Treatment t = (Treatment)_list[per][j];
							add.Add(t);
						}
					}
					_list[per] = new Treatment[0];
					for (int j = 0; j < add.Count; ++j)
					{
						addTreatment((Treatment)add[j], per);
					}
					add.Clear();
				}
			}
		}
        
		/// <summary>
		/// Indexed by period + 5. Each slot is non-null and ordered by ascending YearOffset, and
		/// each insertion replaces the slot's array.
		/// </summary>
		private Treatment[][] _list;

		/// <summary>
		/// Also used by getPeriod as the number of years per step.
		/// </summary>
		const int cHistoryOffset = 5; /* Number of stored periods before current */

		/// <summary>
		/// Array.Resize fills new slots with null, so the loop replaces them with empty arrays; a
		/// smaller value drops the last slots.
		/// </summary>
		internal void IncreaseMaxPeriod(int maxPeriod)
		{
			_maxPeriods = maxPeriod;
			Array.Resize<Treatment[]>(ref _list, _maxPeriods + cHistoryOffset);
			for (int i = 0; i < _maxPeriods + cHistoryOffset; ++i)
			{
				if (_list[i] == null)
				{
					_list[i] = new Treatment[0];
				}
			}
		}

		/// <summary>
		/// Assigns the unit's checkerboard colour, then builds a new array one entry longer with t
		/// inserted in YearOffset order.
		/// </summary>
		private void addTreatment(Treatment t, int index)
		{
			t.CheckerboardColor = _treatmentUnit.CheckerboardColor;
			Treatment[] treatments = _list[index];
			if (treatments.Length == 0)
			{
				_list[index] = new Treatment[] { t };
			}
			else
			{
				// t is written at position 0 in advance, so it stays first when every existing
				// entry has a larger offset.
				Treatment[] sTreatments = new Treatment[treatments.Length + 1];
				sTreatments[0] = t;
				for (int i = 0; i < treatments.Length; ++i)
				{
					// Each existing entry with an offset at or below t's shifts t one place
					// further on. For example, offsets [1,3] plus 2 gives [1,2,3], and an equal
					// offset places t after the existing entry.
					if (treatments[i].YearOffset <= t.YearOffset)
					{
						sTreatments[i] = treatments[i];
						sTreatments[i + 1] = t;
					}
					else
					{
						sTreatments[i + 1] = treatments[i];
					}
				}
				_list[index] = sTreatments;
			}
		}
	}
	#endregion
}
