/*
 * Holds one set of treatment settings that adds intensive-fertilization and
 * enforced-first-thinning options to the inherited treatment control table. Each property reads
 * its own backing field and writes through the inherited ChangeProperty, passing the property's
 * name. The constructor fills in only the object-valued settings, and Clone copies those objects
 * again so a copied table gets its own instances.
 */
using System;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  /// <summary>
  /// Both category strings below are used only as Category attribute text, so changing either
  /// changes how these properties are grouped wherever categories are read.
  /// </summary>
  [TypeConverter(typeof(PropertySorter))]
  [ControlTable(AddAutomatically = true, Category = ControlCategoryType.ControlCategory, ExcludeInRegwise = true)]
  [Description("Treatment Model")]
  public class PlanVisTreatmentControlTable : TreatmentModelControlTable
  {
    /// <summary>
    /// The int, double and bool fields are not assigned in the constructor, so they hold 0 or false
    /// until a setter runs; the DefaultValue attributes on their properties do not assign values
    /// themselves.
    /// </summary>
    private int _minStemsIntensiveFertilization;
    private MinMax _heightIntensiveFertilization;
    private double _minSpruceProportionIntensiveFertilization;
    private int _recStemsAfterCleaningIntensiveFertilization;
    private int _noOfPlantsIntensiveFertilization;
    /// <summary>
    /// This field and the height range field are the only reference-typed settings here, which is
    /// why Clone treats them separately.
    /// </summary>
    private IntensiveFertilizationSiteIndexSettings _intensiveFertilizationSiteIndexSettings;
    /// <summary>
    /// Backs UseBreedingIntensiveFertilization despite the shorter field name.
    /// </summary>
    private bool _useBreedingFertilization;
    private bool _enforceFirstThinning;
    /// <summary>
    /// Backs MinPropOfThinningGuideCriteria, not a property with a matching name.
    /// </summary>
    private double _minPropOfBasalAreaBefore;
    private double _enforcedFirstThinningGrade;

    private const string EnfourceFirstThinningCategory = "04.1 Thinning";
    private const string IntensivefertilizationCategory = "06.1 Intensive Fertilization";

    /// <summary>
    /// The height ranges and site-index triple assigned here match the values in the
    /// ObjectDefaultValues attributes on those properties, so a new table starts at the values
    /// declared as its defaults.
    /// </summary>
    public PlanVisTreatmentControlTable()
    {
      // MeanHeightCleaning is inherited; this table sets its range to 2 to 5 m.
      MeanHeightCleaning = new MinMax(2.0, 5.0);
      HeightIntensiveFertilization = new MinMax(2.0, 4.0);
      // The three numbers match the ObjectDefaultValues arguments on
      // SiteIndexIntensiveFertilization.
      SiteIndexIntensiveFertilization = new IntensiveFertilizationSiteIndexSettings(26,30,34);
    }

    [Description("Minimum no of stems/ha")]
    [Category(PlanVisTreatmentControlTable.IntensivefertilizationCategory)]
    [DefaultValue(1500)]
    [DisplayName("Min Stem Density")]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("stems/ha")]
    public int MinStemsIntensiveFertilization
    {
      get
      {
        return this._minStemsIntensiveFertilization;
      }
      set
      {
        this.ChangeProperty<int>(ref this._minStemsIntensiveFertilization, value, nameof (MinStemsIntensiveFertilization));
      }
    }

    [Description("Minimum and maximum height for fertilization, m")]
    [Category(PlanVisTreatmentControlTable.IntensivefertilizationCategory)]
    [ObjectDefaultValues(typeof (MinMax), new object[] {2.0, 4.0})]
    [DisplayName("Height Range")]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("m")]
    public MinMax HeightIntensiveFertilization
    {
      get
      {
        return this._heightIntensiveFertilization;
      }
      set
      {
        this.ChangeProperty<MinMax>(ref this._heightIntensiveFertilization, value, nameof (HeightIntensiveFertilization));
      }
    }

    [Description("SI limit for allowing intensive fertilization")]
    [Category(PlanVisTreatmentControlTable.IntensivefertilizationCategory)]
    [ObjectDefaultValues(typeof(IntensiveFertilizationSiteIndexSettings), new object[] {26, 30, 34})]
    [DisplayName("Site Index restrictions")]
    public IntensiveFertilizationSiteIndexSettings SiteIndexIntensiveFertilization
    {
      get
      {
        return this._intensiveFertilizationSiteIndexSettings;
      }
      set
      {
        this.ChangeProperty<IntensiveFertilizationSiteIndexSettings>(ref this._intensiveFertilizationSiteIndexSettings, value, nameof (SiteIndexIntensiveFertilization));
      }
    }


    /// <summary>
    /// The value is kept as a fraction, so the default 0.8 is the 80 percent meant by the "%" unit.
    /// </summary>
    [Description("Min Spruce Proportion (% of basal area)")]
    [Category(PlanVisTreatmentControlTable.IntensivefertilizationCategory)]
    [DefaultValue(0.8)]
    [DisplayName("Min Spruce Proportion")]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("%")]
    public double MinSpruceProportionIntensiveFertilization
    {
      get
      {
        return this._minSpruceProportionIntensiveFertilization;
      }
      set
      {
        this.ChangeProperty<double>(ref this._minSpruceProportionIntensiveFertilization, value, nameof (MinSpruceProportionIntensiveFertilization));
      }
    }


    /// <summary>
    /// Defaults to 1800 stems/ha, while NoOfPlantsIntensiveFertilization defaults to 2200; the two
    /// are independent settings and neither setter checks the other.
    /// </summary>
    [Description("Number of stems to remain after cleaning for intensive fertilization")]
    [DisplayName("Stems after intensive fertilization cleaning")]
    [Category(PlanVisTreatmentControlTable.IntensivefertilizationCategory)]
    [DefaultValue(1800)]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("stems/ha")]
    public int RecStemsAfterCleaningIntensiveFertilization
    {
      get
      {
        return this._recStemsAfterCleaningIntensiveFertilization;
      }
      set
      {
        this.ChangeProperty<int>(ref this._recStemsAfterCleaningIntensiveFertilization, value, nameof (RecStemsAfterCleaningIntensiveFertilization));
      }
    }


    [Description("Number of spruce stems/ha to plant for intensive fertilization")]
    [DisplayName("Stems for intensive fertilization")]
    [Category(PlanVisTreatmentControlTable.IntensivefertilizationCategory)]
    [DefaultValue(2200)]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("stems/ha")]
    public int NoOfPlantsIntensiveFertilization
    {
      get
      {
        return this._noOfPlantsIntensiveFertilization;
      }
      set
      {
        this.ChangeProperty<int>(ref this._noOfPlantsIntensiveFertilization, value, nameof (NoOfPlantsIntensiveFertilization));
      }
    }

    [Description("Use breeding when performing intensive fertilization")]
    [Category(PlanVisTreatmentControlTable.IntensivefertilizationCategory)]
    [DefaultValue(true)]
    [DisplayName("Use breeding in intensive fertilization")]
    public bool UseBreedingIntensiveFertilization
    {
      get
      {
        return this._useBreedingFertilization;
      }
      set
      {
        this.ChangeProperty<bool>(ref this._useBreedingFertilization, value, nameof (UseBreedingIntensiveFertilization));
      }
    }

    /// <summary>
    /// The three thinning properties carry PropertyOrder 200 to 202, so their relative order stays
    /// fixed when the class's PropertySorter converter sorts them.
    /// </summary>
    [Description("Enforce first thinning. True = Override thinning guide if first thinning criteria not met. False: Always follow thinning guide.")]
    [Category(EnfourceFirstThinningCategory)]
    [DefaultValue(true)]
    [DisplayName("Enforce First Thinning")]
    [PropertyOrder(200)]
    public bool EnforceFirstThinning
    {
      get
      {
        return this._enforceFirstThinning;
      }
      set
      {
        this.ChangeProperty<bool>(ref this._enforceFirstThinning, value, nameof(EnforceFirstThinning));
      }
    }


    /// <summary>
    /// Stored as a fraction of the thinning guide upper curve: with the default 0.75 and an upper
    /// curve of 20, the threshold is 0.75 × 20 = 15.
    /// </summary>
    [Description("Minimum basal area or stems to enforce first thinning (percentage of thinning guide upper curve)")]
    [Category(EnfourceFirstThinningCategory)]
    [DefaultValue(0.75)]
    [PropertyOrder(201)]
    [DisplayName("Enforced First Thinning Criteria (%)")]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("%")]
    public double MinPropOfThinningGuideCriteria 
    { 
      get
      {
        return this._minPropOfBasalAreaBefore;
      }
      set
      {
        this.ChangeProperty<double>(ref this._minPropOfBasalAreaBefore, value,
            nameof(MinPropOfThinningGuideCriteria));
      }
    }

    /// <summary>
    /// Also a fraction, so the default 0.3 is the 30 percent grade shown by the unit.
    /// </summary>
    [Description("Thinning grade for enforced first thinning)")]
    [Category(EnfourceFirstThinningCategory)]
    [DefaultValue(0.3)]
    [PropertyOrder(202)]
    [DisplayName("Enforced First Thinning Grade (%)")]
    [TypeConverter(typeof(UnitTypeConverter))]
    [Unit("%")]
    public double EnforceFirstThinningGrade
    {
      get
      {
        return this._enforcedFirstThinningGrade;
      }
      set
      {
        this.ChangeProperty<double>(ref this._enforcedFirstThinningGrade, value,
          nameof(EnforceFirstThinningGrade));
      }
    }
    /// <summary>
    /// Builds the copy from the inherited Clone, then gives it separate copies of the two
    /// object-valued settings.
    /// </summary>
    public override TreatmentModelControlTable Clone()
    {
      // The cast assumes the base Clone returns an instance of this runtime type; any other type
      // throws InvalidCastException here.
      PlanVisTreatmentControlTable t = (PlanVisTreatmentControlTable)base.Clone();
      // A null range is skipped, so the copy keeps whatever the base Clone gave it for this field.
      if (this._heightIntensiveFertilization != null)
      {
        // Assigning through the property rather than the field sends the new value through
        // ChangeProperty on the copy.
        t.HeightIntensiveFertilization = this._heightIntensiveFertilization.Clone();
      }
      if (this._intensiveFertilizationSiteIndexSettings != null)
      {
        // Same pattern as the height range, so the copy's site-index settings come from this
        // object's Clone call.
        t.SiteIndexIntensiveFertilization = this._intensiveFertilizationSiteIndexSettings.Clone();
      }

      // The int, double and bool settings need no extra step, since value types are copied by
      // value.
      return t;
    }
  }
}
