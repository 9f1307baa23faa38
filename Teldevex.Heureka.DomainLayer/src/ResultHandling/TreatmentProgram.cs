/*
 * Builds a snapshot of one simulated treatment alternative from a treatment unit. The constructor
 * copies the unit's results for the requested result types, records the control categories for the
 * first and current periods, and marks thinnings as biofuel where the value data shows forest fuel
 * thinning. It then lists the treatments performed, derives period lengths from the result years,
 * and caches area, soil expectation value and net present value. The constructor must fill
 * _results first, because the steps after it all read that list. Programs sort by soil expectation
 * value, and AreEqual compares two programs result by result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
  public class TreatmentProgram : IComparable<TreatmentProgram>
  {
    /// <summary>
    /// Defaults to 1.0; this class only stores it and never reads it itself.
    /// </summary>
    private double _proportion = 1.0;
    private List<Result> _results = null;
    private TreatmentManagement _treatmentSystem;
    private bool _bestProgram; // Should be true for the single treatment program, if there is only one, that is part of a optimized result result.
    private List<object> _treatmentSpecificationHistory; // List of objects that have been changed during a WP execution
    private IList<TreatmentInfo> _treatmentsPerformed;
    private double _soilExpectationValue;
    private double _netPresentValue;
    private double _treatmentUnitArea;

    public IControlCategory Generation1Category { get; private set; }
    public IControlCategory Generation2Category { get; private set; }
    /// <summary>
    /// Returns the stored list itself, so changes by callers alter this program's results.
    /// </summary>
    public List<Result> Results { get { return _results; } }
    public TreatmentManagement TreatmentSystem { get { return _treatmentSystem; } set { _treatmentSystem = value; } }
    public bool BestProgram { get { return _bestProgram; } set { _bestProgram = value; } }

    public double Proportion {
      get { return _proportion; }
      set { _proportion = value; }
    }

    public TreatmentUnit TreatmentUnit { get; private set; }

    public Guid TreatmentUnitGuid { get; private set; }

    public IList<double> PeriodLengths { get; private set; }


    /// <summary>
    /// The first result must hold an AlternativeSummaryData entry among its treatment data, or
    /// calculateTreatmentProgramMetaData will throw on the index or the cast. The unit's category
    /// array must also reach index CurrentPeriod.
    /// </summary>
    public TreatmentProgram(TreatmentUnit treatmentUnit, IList<Type> resultTypes,
                            TreatmentManagement treatmentSystem = TreatmentManagement.None)
    {
      TreatmentUnit = treatmentUnit;
      TreatmentUnitGuid = treatmentUnit.TreatmentUnitGuid;
      _treatmentSystem = treatmentSystem;
      _results = treatmentUnit.CopyResults(resultTypes);

      var cats = treatmentUnit.TreatmentControlCategoryArray;
      Generation1Category = cats[0];
      Generation2Category = cats[treatmentUnit.CurrentPeriod];

      fixThinningTypes(_results, resultTypes);

      initTreatmentList(treatmentUnit);
      calculatePeriodLengths();
      calculateTreatmentProgramMetaData(treatmentUnit);
    }

    private void calculateTreatmentProgramMetaData(TreatmentUnit treatmentUnit)
    {
      _treatmentUnitArea = treatmentUnit.AreaFactor;
      var data = (AlternativeSummaryData)_results[0].Treatment(typeof(AlternativeSummaryData))[0];
      // A missing value becomes 0.0.
      _soilExpectationValue = data.SoilExpectationValue.GetValueOrDefault();
      _netPresentValue = data.NetPresentValue.GetValueOrDefault();
    }

    public TreatmentProgram Truncated(int maxResults)
    {
      // MemberwiseClone is shallow, so the copy shares every other field with this instance,
      // including the treatment list and period lengths, which still describe the full program.
      // Take keeps the first maxResults results, or all of them if there are fewer.
      TreatmentProgram result = (TreatmentProgram)MemberwiseClone();
      result._results = new List<Result>(_results.Take(maxResults));
      return result;
    }

    public void FreeTreatmentUnit()
    {
      // TreatmentUnitGuid is kept, so the program can still identify its unit after the reference
      // is dropped.
      TreatmentUnit = null;
    }


    private void initTreatmentList(TreatmentUnit treatmentUnit)
    {
      _treatmentsPerformed = new List<TreatmentInfo>();
      // Walks periods 0 through CurrentPeriod inclusive and skips treatments that came from the
      // database, so only simulated treatments are listed.
      for (int period = 0; period <= treatmentUnit.CurrentPeriod; period++)
      {
        foreach (Treatment treatment in treatmentUnit.Treatments[period]) {
          if (treatment.DataBaseOrigin == false) {
            TreatmentInfo ti;
            if (TreatmentCollection.IsThinning(treatment.TreatmentType)) {
              double? thinningIntensity = treatment.CuttingDetails.ThinningIntensity; // In live, a double can be NaN. In Test, null is possible.
              // NaN becomes 0.0, while null passes through unchanged.
              if (thinningIntensity != null && double.IsNaN(thinningIntensity.Value))
                thinningIntensity = 0.0;
              ti = new TreatmentInfo(treatment.TreatmentType, period, treatmentUnit.GetYear(period) + treatment.YearOffset,
                                     thinningIntensity, treatment.Enforced);
            }
            else if (TreatmentCollection.IsRegeneration(treatment.TreatmentType))
              ti = new TreatmentInfo(treatment.TreatmentType, period, treatmentUnit.GetYear(period) + treatment.YearOffset,
                                     treatment.RegenerationDetails.SpeciesGroup);
            else {
              double? intensity = null;
              if (TreatmentCollection.IsFinalFelling(treatment.TreatmentType)) {
                double basalAreaBefore = treatmentUnit.GetBefore(period).BasalArea;
                double basalAreaAfter = treatmentUnit.GetAfter(period).BasalArea;
                double bacalAreaDiff = (basalAreaBefore - basalAreaAfter);
                // Intensity is the share of basal area removed; for example, 20 before and 5 after
                // gives 15 / 20 = 0.75. If basal area before is zero or less, the intensity stays
                // null.
                intensity = basalAreaBefore > 0 ? bacalAreaDiff / basalAreaBefore : intensity; //basalAreaBefore = 0 => division by 0 => NaN
              }
              ti = new TreatmentInfo(treatment.TreatmentType, period, treatmentUnit.GetYear(period) + treatment.YearOffset,
                                          thinIntensity:intensity, enforced:false); //Not very relevant for other treatments just included for consistency as the info is being represented in the UI.
            }
            _treatmentsPerformed.Add(ti);
          }
        }
      }      
    }

    /// <summary>
    /// Each length is the gap between distinct result years, starting from year 0. Years 5, 5, 10
    /// and 20 give 5, 5 and 10, since the repeated 5 lies within 0.001 and is skipped. The last gap
    /// is then repeated, giving 5, 5, 10, 10. With fewer than two results the list is empty.
    /// </summary>
    private void calculatePeriodLengths()
    {
      List<double> periodLengths = new List<double>();
      if (_results.Count > 1)
      {
        double yearOfLastTreatment = 0;
        foreach (Result treatmentResult in _results)
        {
          double resultYear = treatmentResult.Year;
          if (Math.Abs(resultYear - yearOfLastTreatment) > 0.001)
          {
            periodLengths.Add(resultYear - yearOfLastTreatment);
            yearOfLastTreatment = treatmentResult.Year;
          }
        }
        periodLengths.Add(periodLengths[periodLengths.Count - 1]);
      }
      PeriodLengths = periodLengths;
    }

    private void fixThinningTypes(List<Result> results, IList<Type> resultTypes)
    {
      // Needs both result types; without either one, nothing is marked.
      if (!resultTypes.Contains(typeof(TreatmentData))) return;
      if (!resultTypes.Contains(typeof(ValueData))) return;

      foreach (Result result in results)
      {
        // Applied to the before, after and treatment stages of every result.
        transfer(result.Before(typeof(TreatmentData)), result.Before(typeof(ValueData)));
        transfer(result.After(typeof(TreatmentData)), result.After(typeof(ValueData)));
        transfer(result.Treatment(typeof(TreatmentData)), result.Treatment(typeof(ValueData)));
      }
    }

    private void transfer(object[] tde, object[] vde)
    {
      // Only the first entry of each array counts. An empty array or a wrong type leaves the data
      // unchanged.
      if (tde.Length == 0 || vde.Length == 0)
        return;

      TreatmentData td = tde[0] as TreatmentData;
      ValueData vd = vde[0] as ValueData;
      if (td == null || vd == null)
        return;

      // This only sets Biofuel; an existing thinning type is never reset here.
      if (vd.PerformedForestFuelThinning())
        td.SetThinningType(ThinningType.Biofuel);
    }


    public override string ToString()
    {
      return " System = " + TreatmentSystem.ToString() + " Result count = " + Results.Count.ToString();
    }

    /// <summary>
    /// Each element is replaced by its own Clone() result, so later changes to the passed objects
    /// do not reach the stored history.
    /// </summary>
    public void SetTreatmentSpecificationHistory<T>(List<T> list) where T:ICloneable
    {
      _treatmentSpecificationHistory = new List<object>();
      foreach (T ts in list)
        _treatmentSpecificationHistory.Add(ts.Clone());
    }

    public List<object> TreatmentSpecificationHistory { get { return _treatmentSpecificationHistory; } }

    public IList<TreatmentInfo> Treatments
    {
      get { return _treatmentsPerformed; }
    }
    
    public double SoilExpectationValue { get { return _soilExpectationValue; } }
    public double NetPresentValue { get { return _netPresentValue; } }
    public double TreatmentUnitArea { get { return _treatmentUnitArea; } }

    /// <summary>
    /// Orders programs by ascending soil expectation value. Because double.Epsilon is the smallest
    /// positive double, only a zero difference counts as equal. A NaN difference fails both tests
    /// and returns -1.
    /// </summary>
    public int CompareTo(TreatmentProgram other)
    {
      double diff = SoilExpectationValue - other.SoilExpectationValue;
      if (Math.Abs(diff) < double.Epsilon)
        return 0;
      if (!(diff >= double.Epsilon))
        return -1;
      return 1;
    }

    /// <summary>
    /// Results are compared only up to planningHorizon. With horizon 3 and counts of 5 and 4, both
    /// cap to 3, so only results 0 to 2 are checked. The categories must be the same instances, not
    /// merely equal ones.
    /// </summary>
    public static bool AreEqual(TreatmentProgram program1, TreatmentProgram program2, int planningHorizon=int.MaxValue)
    {
      if (Math.Min(planningHorizon, program1.Results.Count) != Math.Min(planningHorizon, program2.Results.Count))
        return false;

      if ((!ReferenceEquals(program1.Generation1Category, program2.Generation1Category)) ||
          (!ReferenceEquals(program1.Generation2Category, program2.Generation2Category)))
        return false;
      // Goes from the last compared result back to the first. The outcome is the same either way,
      // but a difference in a later period is found first.
      for (int j = Math.Min(planningHorizon, program1.Results.Count) - 1; j >= 0; j--)
      {
        object[] t1 = program1.Results[j].Treatment(typeof(TreatmentData));
        object[] t2 = program2.Results[j].Treatment(typeof(TreatmentData));
        if (t1.Length != t2.Length)
          return false;
        for (int i = 0; i < t1.Length; i++)
        {
          TreatmentData td1 = (TreatmentData)t1[i];
          TreatmentData td2 = (TreatmentData)t2[i];

          // Entries are paired by position, so the same treatments in a different order count as
          // unequal.
          if (td1.Treatment != td2.Treatment)
          {
            return false;
          }
        }
      }
      return true;
    }
  }
} // end of namespace
