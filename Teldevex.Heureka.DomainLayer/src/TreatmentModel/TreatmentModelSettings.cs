/*
 * Declares the enums that treatment model settings choose from, covering management regime, final
 * felling, thinning and cleaning models, soil preparation, regeneration, fertilizer and tree
 * retention. Several carry TypeConverter attributes naming converter classes. Description
 * attributes give display text, so a displayed name can differ from the member identifier.
 */
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
	#region TreatmentRelatedEnums
	/// <summary>
	/// The Description texts are what the type converter shows; None is hidden from property grids
	/// by Browsable(false).
	/// </summary>
	[TypeConverter(typeof(TreatmentManagementConverter))]
	public enum TreatmentManagement
	{
		[Description("Unmanaged")]
		Unmanaged,
		[Description("Continuous management")]
		Continuous,
		[Description("Even aged management")]
		EvenAged,
		[Description("None")]
		[Browsable(false)]
		None,
		/// <summary>
		/// Checkerboard sits after None, so its underlying value is 4; reordering members changes
		/// stored integer values.
		/// </summary>
		[Description("Checkerboard management")]
		Checkerboard,
		[Description("Nature Conservation Management")]
		NatureConservationManagement,
		[Description("Short-term closed forest")]
		[Browsable(false)]
		ShortTermClosedForest,
		[Description("Single tree selection")]
		[Browsable(false)]
		SingleTreeSelection,
		[Description("Strategic foresight")]
		[Browsable(false)]
		StrategicForesight,
		[Description("Cutting")]
		[Browsable(false)]
		Cutting,
		[Description("FI management system")]
		[Browsable(false)]
		FI
	}

	[TypeConverter(typeof(FinalFellingTypeConverter))]
	public enum TypeOfFinalFelling
	{
		[Description("Ordinary final felling")]
		Ordinary,
		[Description("Final felling with retained seed trees")]
		SeedTree,
		[Description("Final felling with retained shelter wood")]
		Shelterwood
	}
	#endregion

	public enum SiteIndexClass
	{
		/// <summary>
		/// Any has value 0, so an unassigned SiteIndexClass field reads as Any.
		/// </summary>
		Any, BelowT22, T22T26, AboveT26
	}

	public enum WindThrowTreatment
	{
		/// <summary>
		/// NoWindThrow has value 0 and is therefore the default of an unassigned field.
		/// </summary>
		NoWindThrow, FinalFelling, Thinning, WindThrowNoTreatment
	}

	public enum BasalAreaCalculatorSpecies
	{
		Pine, Spruce, Contorta, Beech, Oak, Deciduous
	}

	[TypeConverter(typeof(ThinningGuideTypeConverter))]
	public enum ThinningGuideType
	{
		/// <summary>
		/// Unlike most enums here, these members carry no Description attributes.
		/// </summary>
		Hugin,
		Polynomial,
		StemDensity,
		Logarithmic,
		SKS,
		Ingvar
	}

	public enum ThinningModelType
	{
		[Description("Hugin thinning model")]
		Hugin,
		/// <summary>
		/// The member name LOEriksson and its Description text differ; parsing or ToString by name
		/// uses LOEriksson, not the displayed text.
		/// </summary>
		[Description("Heureka thinning model")]
		LOEriksson,
		[Description("Old Hugin thinning model")]
		HuginOld
	}

	public enum CleaningModelType
	{
		[Description("Hugin cleaning model")]
		HuginCleaning,
		/// <summary>
		/// HeurekaCleaningOld stays between the other two members, which keeps HeurekaCleaning at
		/// value 2; Browsable(false) hides it without changing any value.
		/// </summary>
		[Description("Old Heureka cleaning model")]
		[Browsable(false)]
		HeurekaCleaningOld,
		[Description("Heureka cleaning model")]
		HeurekaCleaning
	}

    [TypeConverter(typeof(SoilPreparationCodeConverter))]
    public enum SoilPreparationTreatmentCode
    {
        [Description("Soil scarification (by machine)")]
        SoilScarification,
        [Description("Controlled burning")]
        ControlledBurning,
        /// <summary>
        /// None here is the last member with value 2, while None in TreatmentManagement is 3, so
        /// the two are not interchangeable.
        /// </summary>
        [Description("No soil preparation")]
        None
    }

    [TypeConverter(typeof(RegenerationMethodCodeConverter))]
    public enum RegenerationMethodCode
    {
        [Description("Regeneration from seed trees")]
        SeedTrees,
        /// <summary>
        /// Description texts are user-facing strings; changing them changes what users see, not the
        /// enum value.
        /// </summary>
        [Description("Articifical regeneration by planting")]
        Planting,
        [Description("Articifical regeneration by sowing")]
        Sowing,
        [Description("Extensive, no regeneration activity")]
        Extensive,
        [Description("No regeneration method")]
        [Browsable(false)]
        None
    }

	public enum CuttingPriorityFunction
	{
		/// <summary>
		/// Member names and Description texts do not match; Enum.Parse and ToString use the member
		/// names, so renaming either side has different effects.
		/// </summary>
		[Description("Nordin & Falk 2010")]
		HolmLundstrom2010,
		[Description("Nordin & Falk 2014")]
		HolmLundstrom2014,
		[Description("Nordin 2021")]
		Holm2021,
		[Description("Periodical production")]
		PeriodicalProduction
	}

	public enum ClimateSituationCode
	{
		Good,
		Bad,
		Extreme
	}

	public enum FertilizerSubstance
	{
		/// <summary>
		/// AN has value 0, so it is what an unset FertilizerSubstance field holds.
		/// </summary>
		[Description("Ammonium Nitrate")]
		AN,
		[Description("Urea")]
		UREA
	}

	public enum RemoveExistingOverstoreyStrategy
	{
		[Description("Leave")]
		Leave,
		/// <summary>
		/// Leave has value 0, so an unset strategy reads as Leave.
		/// </summary>
		[Description("Remove in first period")]
		RemoveFirstPeriod
	}

	[TypeConverter(typeof(TreeRetentionConditionTypeConverter))]
	public enum TreeRetentionCondition
	{
		/// <summary>
		/// The four members combine a quantity, trees or volume, with a basis, per area or per
		/// unit.
		/// </summary>
		TreesPerArea,
		TreesPerUnit,
		VolumePerArea,
		VolumePerUnit
	}
}
