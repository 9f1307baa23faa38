/*
 * Holds the parameters of one thinning or selection felling: intensity, minimum diameter, residue
 * extraction, strip road basal area and a list of per-species class specifications. The public
 * Update overloads pick a configuration and forward to a private update. That method stores the
 * guide, limits and intensity, decides whether this is a first thinning, and runs a
 * ThinningConfigurationConverter on the treatment unit. transferSettings then rebuilds the class
 * list from the converter's per-species-set targets, compared against the unit's current basal
 * area. When the guide is used, Intensity throws until an Update has stored a maximum and a guide.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Arrays;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
  /// <summary>
  /// Thinning specification.
  /// </summary>
  public class ThinningSpecification
  {
    /// <summary>
    /// Nullable fields mark values the getters refuse to report until set. Each Update overload
    /// passes null for one of the two guides, so update stores only one of them.
    /// </summary>
    private double _yearOffset;
    private double? _intensity;
    private double? _maxIntensity;
    private double? _minDiameter;
    private IThinningGuide _thinningGuide;
    private SelectionGuide _selectionGuide;
    private List<ThinningClassSpecification> _classes;
    private double? _stripRoadBasalArea;
    private bool _useGuide;
    private bool _biofuelThinning;

    /// <summary>
    /// Zero or negative intensity throws, and values above 1 are clamped to 1. The class list
    /// starts empty, and VaryThinningIntensity stays true until an update overrides it.
    /// </summary>
    public ThinningSpecification(double intensity = 1, bool extractHarvestResidues = false, double minDiameter = 0, double yearOffset = 0)
    {
      if (intensity <= 0)
      {
        throw new ArgumentOutOfRangeException("Thinning intensity cannot be zero or less than zero");
      }
      _intensity = HMath.MinMax(0, intensity, 1);
      ExtractHarvestResidues = extractHarvestResidues;
      _minDiameter = minDiameter;
      _yearOffset = yearOffset;
      VaryThinningIntensity = true;
      _classes = new List<ThinningClassSpecification>();
    }

    /// <summary>
    /// Thin the current unit's left trees.
    /// </summary>
    public void Update(TreatmentModelControlTable controlTable, IThinningGuide thinningGuide, TreatmentUnit treatmentUnit,
                          TreatmentType treatmentType = TreatmentType.None, bool? firstThinning = null)
    {
      // Returns silently on a missing unit or a type that is not a thinning, leaving earlier state
      // untouched.
      if (treatmentUnit == null || !(TreatmentCollection.IsThinning(treatmentType)))
      {
        return;
      }

      ThinningConfiguration configuration = getThinningConfiguration(controlTable, treatmentType);
      // Maximum intensity, minimum diameter and the vary flag all come from the control table in
      // this overload.
      update(configuration, controlTable.MaxThinningIntensity, controlTable.MinDiameterThinning, thinningGuide, null,
        treatmentUnit, controlTable.VaryThinningIntensity, treatmentType, firstThinning);
    }

    public void Update(ThinningConfiguration configuration, double maxIntensity, double minDiameter, IThinningGuide thinningGuide,
      TreatmentUnit treatmentUnit, bool varyIntensity, TreatmentType treatmentType = TreatmentType.None, bool? firstThinning = null)
    {
      update(configuration, maxIntensity, minDiameter, thinningGuide, null, treatmentUnit, varyIntensity, treatmentType, firstThinning);
    }

    /// <summary>
    /// Always uses the selection felling configuration with the selection guide; unlike the first
    /// overload, the caller supplies the vary flag.
    /// </summary>
    public void Update(TreatmentModelControlTable controlTable, SelectionGuide selectionGuide, TreatmentUnit treatmentUnit, bool varyIntensity, bool? firstThinning = null)
    {
      if (treatmentUnit == null)
      {
        return;
      }
      ThinningConfiguration configuration = getThinningConfiguration(controlTable, TreatmentType.Selection);
      update(configuration, controlTable.MaxThinningIntensity, controlTable.MinDiameterThinning, null, selectionGuide, treatmentUnit, varyIntensity, TreatmentType.Selection, firstThinning);
    }

    public void Update(ThinningConfiguration configuration, double maxIntensity, double minDiameter, SelectionGuide selectionGuide,
      TreatmentUnit treatmentUnit, bool varyIntensity, bool? firstThinning = null)
    {
      update(configuration, maxIntensity, minDiameter, null, selectionGuide, treatmentUnit, varyIntensity, TreatmentType.Selection, firstThinning);
    }

    /// <summary>
    /// Thin the current unit's left trees.
    /// </summary>
    private void update(ThinningConfiguration configuration, double maxIntensity, double minDiameter, IThinningGuide thinningGuide, SelectionGuide selectionGuide,
      TreatmentUnit treatmentUnit, bool varyIntensity, TreatmentType treatmentType = TreatmentType.None, bool? firstThinning = null)
    {
      // The check is repeated here because the overloads that take a ready configuration do not
      // check.
      if (treatmentUnit == null || !(TreatmentCollection.IsThinning(treatmentType)))
      {
        return;
      }


      // These assignments overwrite the constructor's intensity and minimum diameter with
      // configuration and control values.
      _thinningGuide = thinningGuide;
      _selectionGuide = selectionGuide;
      _maxIntensity = maxIntensity;
      _minDiameter = minDiameter;
      _useGuide = configuration.UseThinningGuide;
      _intensity = configuration.ThinningIntensity;
      VaryThinningIntensity = varyIntensity;

      // Selection felling is always treated as a first thinning, so it reads the first-thinning
      // parameters and species list.
      if (treatmentType == TreatmentType.Selection)
      {
        firstThinning = true;
      }

      // When the caller gives no answer, it counts as a first thinning if the unit's treatment
      // history reports zero thinning or selection occurrences, queried with the regeneration
      // types as the second argument.
      if (firstThinning == null)
      {
        firstThinning = treatmentUnit.Treatments.Occurences((TreatmentType.Thinning | TreatmentType.Selection),
                                                       (TreatmentType.Planting | TreatmentType.NaturalRegeneration |
                                                        TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration)) == 0;
        
      }
      HuginOldParameters = firstThinning.Value ? configuration.OldHuginThinningParametersFirst : configuration.OldHuginThinningParametersLater;
      ThinningPerSpeciesList speciesConfiguration = (firstThinning.Value) ? configuration.ThinningFirst : configuration.ThinningLater;
      // An empty species list for the chosen stage sets HasAutoGeneratedRows.
      HasAutoGeneratedRows = speciesConfiguration.IsEmpty;
      // The thinning guide takes precedence here, while the Intensity getter checks the selection
      // guide last and would prefer it if both were set.
      double? guideThinningIntensity = (_thinningGuide != null)
                                         ? _thinningGuide.ThinningIntensity
                                         : (_selectionGuide != null)
                                             ? _selectionGuide.ThinningIntensity
                                             : (double?) null;
      ThinningConfigurationConverter converter = new ThinningConfigurationConverter(configuration, guideThinningIntensity);
      ThinningSettings result = converter.CalculateSettingsFor(treatmentUnit, firstThinning.Value, treatmentType);
      transferSettings(result, treatmentUnit);
    }

    /// <summary>
    /// Returns null for any type other than Thinning or Selection.
    /// </summary>
    private static ThinningConfiguration getThinningConfiguration(TreatmentModelControlTable controlTable, TreatmentType treatmentType)
    {
      ThinningConfiguration configuration;
      switch (treatmentType)
      {
        case TreatmentType.Thinning:
          configuration = controlTable.ThinningConfigurationManager.ThinningConfiguration;
          break;
        case TreatmentType.Selection:
          configuration = controlTable.ThinningConfigurationManager.SelectionFellingConfiguration;
          break;
        default:
          configuration = null;
          break;
      }
      return configuration;
    }

    /// <summary>
    /// Replaces the class list with a new one instead of clearing it, so a list returned earlier by
    /// GetClasses keeps the old classes.
    /// </summary>
    private void transferSettings(ThinningSettings calcSettings, TreatmentUnit tUnit)
    {
      _classes = new List<ThinningClassSpecification>();
      foreach (var tsSetting in calcSettings.AllSpeciesSettings)
      {
        KeySet<SpeciesGroupCode> set = tsSetting.Key;
        HeurekaThinningSpeciesSettings setting = tsSetting.Value;
        // Current basal area of the set excluding overstorey, read from the unit's After state.
        double allSpBefore = set.Sum((sp) => tUnit.After.SpeciesBasalAreaExclOverstorey[sp]);
        // Example: a current 20 and a target of 14 give (20 - 14) / 20 = 0.3. A target at or above
        // the current value gives zero or negative intensity, and such sets add no class.
        double intensity = allSpBefore < double.Epsilon ? 0 : (allSpBefore - setting.BasalAreaAfterThinning) / allSpBefore;
        if (allSpBefore >= double.Epsilon && intensity >= double.Epsilon)
        {
          // The stored before value is the converter's BasalAreaBeforeThinning, not the measured
          // sum used for the intensity.
          AddClassSpecification(set, setting.BasalAreaBeforeThinning, setting.BasalAreaAfterThinning, HMath.MinMax(0, intensity, 1)                 ,
                                setting.RelativeDiameter, setting.AboveBelow, setting.LargestSecondLargest, setting.SecondSmallestSmallest);
        }
      }
    }

    public bool ExtractHarvestResidues { get; set; }

    public double YearOffset
    {
      get { return _yearOffset; }
    }

    public double Intensity
    {
      get
      {
        // With the guide on, the guide's intensity is clamped to [0, max]; for example 0.45 with a
        // max of 0.35 gives 0.35.
        if (_useGuide)
        {
          if (!_maxIntensity.HasValue)
          {
            throw new InvalidOperationException("Thinning specification has not been updated with max intensity");
          }
          double? guideIntensity = null;
          if (_thinningGuide != null)
          {
            guideIntensity = _thinningGuide.ThinningIntensity;
          }
          if (_selectionGuide != null)
          {
            guideIntensity = _selectionGuide.ThinningIntensity;
          }
          if (!guideIntensity.HasValue)
          {
            throw new InvalidOperationException("Thinning specification has not been updated with intensity from guide");
          }
          return HMath.MinMax(0, guideIntensity.Value, _maxIntensity.Value);
        }
        // Without the guide the stored intensity is returned as is; the setter does not clamp it.
        if (_intensity.HasValue)
        {
          return _intensity.Value;
        }
        throw new InvalidOperationException("Thinning specification has not been updated with Thinning intensity");
      }
      set
      {
        _intensity = value;
      }
    }

    public bool VaryThinningIntensity { get; set; }

    public double MinDiameter
    {
      get
      {
        if (_minDiameter.HasValue)
        {
          return _minDiameter.Value;
        }
        throw new InvalidOperationException("Thinning specification has not been updated with min diameter");
      }
    }

    public bool UseGuide
    {
      get { return _useGuide; }
      set { _useGuide = value; }
    }

    /// <summary>
    /// Returns the live list, so callers can edit it, and ResetClasses clears that same list.
    /// </summary>
    public IList<ThinningClassSpecification> GetClasses()
    {
      return _classes;
    }


    public void ResetClasses()
    {
      _classes.Clear();
    }

    /// <summary>
    /// Reads 0 when never set; HasTreesInStripRoad tells an unset value apart from one set to 0.
    /// </summary>
    public double StripRoadBasalArea
    {
      get
      {
        return _stripRoadBasalArea.GetValueOrDefault();
      }
      set
      {
        _stripRoadBasalArea = value;
      }
    }

    public IThinningGuide ThinningGuide
    {
      get { return _thinningGuide; }
    }

    public bool HasTreesInStripRoad()
    {
      return _stripRoadBasalArea.HasValue;
    }

    public bool HasAutoGeneratedRows { get; private set; }

    public SelectionControlParameters HuginOldParameters { get; set; }

    public bool IsBiofuelThinning { get; set; }

    /// <summary>
    /// Public, so callers can add classes beyond those built by transferSettings; the next update
    /// replaces the list and drops them.
    /// </summary>
    public void AddClassSpecification(KeySet<SpeciesGroupCode> species, double basalAreaBefore, double basalAreaAfter, double intensity, double form, double abovebelow, double largestsecondlargest, double secondsmallestsmallest)
    {
      _classes.Add(new ThinningClassSpecification(species, basalAreaBefore, basalAreaAfter, intensity, form, abovebelow, largestsecondlargest, secondsmallestsmallest));
    }

    /// <summary>
    /// Thinning target for one species set; only Intensity can change after construction.
    /// </summary>
    public class ThinningClassSpecification
    {
      private readonly KeySet<SpeciesGroupCode> _speciesSetThinning;
      private readonly double _basalAreaTarget;
      private readonly double _basalAreaBefore;
      private double _intensity;
      private readonly double _form;
      private readonly double _aboveBelow;
      private readonly double _secondSmallestSmallest;
      private readonly double _largestSecondLargest;

      public KeySet<SpeciesGroupCode> SpeciesSet { get { return _speciesSetThinning; } }
      public double BasalAreaBefore { get { return _basalAreaBefore; } }
      /// <summary>
      /// Returns the target basal area stored at construction.
      /// </summary>
      public double BasalAreaAfter { get { return _basalAreaTarget; } }

      public double Intensity { get { return _intensity; } set { _intensity = value; } }

      public double Form { get { return _form; } }

      public double AboveBelow { get { return _aboveBelow; } }

      public double SecondSmallestSmallest { get { return _secondSmallestSmallest; } }

      public double LargestSecondLargest { get { return _largestSecondLargest; } }

      internal ThinningClassSpecification(KeySet<SpeciesGroupCode> species, double basalAreaBefore, double basalAreaAfter, double intensity, double form, double aboveBelow, double largestSecondLargest, double secondSmallestSmallest)
      {
        _speciesSetThinning = species;
        _basalAreaBefore = basalAreaBefore;
        _basalAreaTarget = basalAreaAfter;
        _intensity = intensity;
        _form = form;
        _aboveBelow = aboveBelow;
        _largestSecondLargest = largestSecondLargest;
        _secondSmallestSmallest = secondSmallestSmallest;
      }
    }
  }
}
