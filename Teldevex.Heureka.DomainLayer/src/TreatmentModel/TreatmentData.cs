/*
 * Builds treatment result rows for one treatment unit and period, either read back from a stored
 * DataRow or computed from the unit's trees. The public treatment-unit constructor runs the
 * private constructor once for each treatment that does not come from the database. That
 * constructor copies the treatment's settings and then passes control to the regeneration,
 * cleaning or cutting calculations. Those calculations sum stems, volume, diameters and biomass
 * over every prediction unit's trees into this instance's fields, counting only trees whose first
 * cutting treatment matches _treatmentIndex. The attributes on each property carry the
 * description, display names, unit and number of decimals of the result column it feeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Biomass;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// MultipleResultRows matches the public treatment-unit constructor, which can add several rows
    /// for one period: one for each treatment it outputs, or a single placeholder row.
    /// </summary>
    [TreatmentUnitResult(true, "Treatments", MultipleResultRows = true)]
    [HelpPage("Treatment_Results")]
    public class TreatmentData : ICloneable
    {
        #region private fields
        /// <summary>
        /// These four constants serve only as Category names, so the biomass properties fall into
        /// four groups: cut or storm-thrown, per species or summed over all species.
        /// </summary>
        private const string BIOMASS_ALL_SPECIES = "Biomass of Cut Trees All Species";
        private const string BIOMASS_PER_SPECIES = "Biomass of Cut Trees Per Species";
        private const string BIOMASS_WIND_ALL_SPECIES = "Biomass of Storm-thrown Trees All Species";
        private const string BIOMASS_WIND_PER_SPECIES = "Biomass of Storm-thrown Trees Per Species";

        /// <summary>
        /// Position among the rows written for the period. Only treatments that do not come from
        /// the database are counted, so it can differ from _treatmentIndex.
        /// </summary>
        private int _rowNo;
        /// <summary>
        /// Position of the treatment among all treatments of the period. The tree filters in
        /// calculateBasicCuttingValues and calculateBiomass compare against it, and -1 marks the
        /// placeholder row that has no treatment.
        /// </summary>
        private int _treatmentIndex;
        private TreatmentType _treatment;
        private ThinningType _thinningType;
        /// <summary>
        /// Starts as Unknown so that rows without thinning, or DataRows without a ThinningNumber
        /// column, report Unknown rather than the enum's zero value.
        /// </summary>
        private ThinningNumber _thinningNumber = ThinningNumber.Unknown;
        /// <summary>
        /// Percent of basal area removed, averaged over all plots. The cutting calculation sets it
        /// only for thinning or selection. Otherwise it keeps 0 or the DataRow's ThinningIntensity
        /// value.
        /// </summary>
        private double _thinningGrade;
        private double _thinningGradeThinnedPlotsOnly;
        private double _thinningForm;
        private double _stemsCutTotal;
        private double _stemsHarvestedTotal;
        private double _stemsCutNotHarvestedTotal;
        private double _stemsUnderstoreyCleaned;
        /// <summary>
        /// Stems of trees with a diameter under 8 cm. It is subtracted from _stemsCutTotal to get
        /// the stem count used for the diameter that leaves out the understorey.
        /// </summary>
        private double _stemsCutLessThan8cmDbh;
        /// <summary>
        /// Like the other volume totals, it is summed in the per-tree volume unit and scaled by
        /// 0.001 once, at the end of calculateBasicCuttingValues.
        /// </summary>
        private double _volumeCutTotal;
        private double _volumeHarvestedTotal;
        private double _volPerStemCut;
        private double _dgvCut;
        private double _dgCut;
        private double _dgHarvested;
        private double _dgCut_largeTrees;

        /// <summary>
        /// Per-species accumulators that calculateBasicCuttingValues fills with the += operator.
        /// They must start empty on each new instance.
        /// </summary>
        private SpeciesCollection _stemsCut = new SpeciesCollection();
        private SpeciesCollection _stemsHarvested = new SpeciesCollection();
        private SpeciesCollection _volumeCut = new SpeciesCollection();
        private SpeciesCollection _volumeHarvested = new SpeciesCollection();
        private SpeciesCollection _thinningFormPerSpecies = new SpeciesCollection();
        private SpeciesCollection _thinningGradePerSpecies = new SpeciesCollection();
        private SpeciesCollection _dgCutPerSpecies = new SpeciesCollection();
        private bool _intensiveFert;
        /// <summary>
        /// Nullable. The DataRow constructor always assigns a value (None when the column is
        /// missing), while the computed path leaves it null unless setManagementSystem finds a
        /// control table carrying a management system.
        /// </summary>
        private TreatmentManagement? _managementSystem;
        private CheckerboardColor _checkerboardColor = CheckerboardColor.None;
        private bool _extensiveRegeneration;
        /// <summary>
        /// Null until calculateBiomass runs. Once set, it holds one SpeciesCollection per
        /// BiomassType, indexed by the enum's integer value. The biomass getters fall back to an
        /// empty collection while it is null.
        /// </summary>
        private SpeciesCollection[] _biomassCutTrees;
        /// <summary>
        /// Filled only when the stand was wind thrown before the treatment and the treatment is a
        /// cleaning or extraction. Otherwise it stays null.
        /// </summary>
        private SpeciesCollection[] _biomassWindthrownTrees;
        #endregion
        #region generic treatment data properties
        /// <summary>
        /// Zero-based index in the list of sequential treatments from different treatment calls during the period.
        /// </summary>
        [Browsable(false)]
        [Description("Sequence number for treatment in period")]
        [DisplayName("Treatment No")]
        [DisplayNameShort("TrmtNo")]
        public int RowNo { get { return _rowNo; } }


        /// <summary>
        /// Zero-based periods offset. Can be negative or larger than dt.
        /// </summary>
        [Description("Number of years since start of period")]
        [DisplayName("Year Offset")]
        [MandatoryProperty]
        [ColumnViewAggregateHint(AggregateHint.Min)]
        public double YearOffset
        {
            get { return _yearOffset; }
            set { _yearOffset = value; }
        }

        /// <summary>
        /// Zero-based periods after start of time series analysis (T0).
        /// </summary>
        [Description("Number of years since start of simulation")]
        [MandatoryProperty]
        [ColumnViewAggregateHint(AggregateHint.Min)]
        public double Year
        {
            get { return _year; }
            set { _year = value; }
        }
        /// <summary>
        /// Backing fields for YearOffset and Year. The computed path sets _year to the period's
        /// start year plus _yearOffset, so a treatment 3 years into a period starting at year 10
        /// gets Year 13.
        /// </summary>
        double _yearOffset;
        double _year;

        #endregion

        #region treatment dependent data
        /// <summary>
        /// Restores a row from a result table. Each optional column is copied only when it exists
        /// and is not DBNull, so missing values keep the field defaults. Enforced is the exception:
        /// it is cast directly and must be present and non-null. Stems, volumes, diameters,
        /// biomass, treated area and priorities are not read here, so they keep their zero or null
        /// defaults.
        /// </summary>
        public TreatmentData(DataRow row)
        {
            assignEnum(ref _treatment, row, "Treatment");
            assignDouble(ref _year, row, "Year");
            assignDouble(ref _yearOffset, row, "YearOffset");
            assignEnum(ref _thinningType, row, "ThinningType");
            assignEnum(ref _thinningNumber, row, "ThinningNumber");
            // The ThinningIntensity column holds the thinning grade, which is exposed again
            // through the ThinningIntensity property.
            assignDouble(ref _thinningGrade, row, "ThinningIntensity");
            assignDouble(ref _thinningForm, row, "ThinningForm");
            assignDouble(ref _stemsCutTotal, row, "StemsCutTotal");
            assignEnum(ref _regenerationType, row, "RegenerationType");
            assignEnum(ref _regenerationSpeciesGroup, row, "RegenerationSpeciesGroup");
            // A local is used because the field is nullable and the helper takes a ref to a
            // non-nullable enum. When the column is missing, the field ends up as None rather than
            // null.
            var managementSystem = TreatmentManagement.None;
            assignEnum(ref managementSystem, row, "ManagementSystem");
            _managementSystem = managementSystem;
            // Throws if the column is missing or DBNull, unlike the other columns, which go
            // through the checking helpers.
            _enforced = (bool)row["Enforced"];
            assignEnum(ref _checkerboardColor, row, "CheckerboardColor");
        }

        /// <summary>
        /// Type of treatment applied
        /// </summary>
        [Description("Type of treatment applied")]
        [DisplayName("Treatment")]
        [DisplayNameShort("Trmt")]
        [MandatoryProperty]
        public TreatmentType Treatment
        {
            get { return _treatment; }
            set { _treatment = value; }
        }

        /// <summary>
        /// Set only when the treatment counts as a thinning and carries cutting details. Otherwise
        /// it is Unknown.
        /// </summary>
        [Description("Thinning Number (First, second or later thinning)")]
        [DisplayName("Thinning Number")]
        [DisplayNameShort("ThinNumber")]
        public ThinningNumber ThinningNumber { get { return _thinningNumber; } }

        /// <summary>
        /// Quotient of the diameter of the cut trees and the diameter after the treatment, both
        /// from calculateThinningValuesAllSpecies. It stays 0 when nothing was cut or when the
        /// diameter after the treatment is not above double.Epsilon.
        /// </summary>
        [Description("Thinning form (Dg_Cut/Dg_After_Treatment) (<1: thinning from below, >1: thinning from above)")]
        [DisplayName("Thinning Form All Species")]
        [DisplayNameShort("ThinForm All Species")]
        [MandatoryProperty]
        [Unit("ratio")]
        public double ThinningForm
        {
            get { return _thinningForm; }
        }

        /// <summary>
        /// Set only when trees of 8 cm or more were cut and the basal area after treatment minus
        /// the understorey basal area is positive. Otherwise it keeps 0.
        /// </summary>
        [Description("Thinning form Excl Understorey (Dg_Cut/Dg_After_Treatment) (<1: thinning from below, >1: thinning from above)")]
        [DisplayName("Thinning Form Excl Understorey All Species")]
        [DisplayNameShort("ThinForm Excl Understorey All Species")]
        [Browsable(false)]
        [Unit("ratio")]
        public double ThinningFormExclUnderstorey { get; private set; }

        /// <summary>
        /// Computed only for thinning and selection treatments, by comparing basal area before the
        /// treatment with the residual basal area of trees present at the start of the period.
        /// </summary>
        [Description("Thinning grade (% of basal area cut). All plots included, even with no thinning.")]
        [DisplayName("Thinning Grade All Species")]
        [DisplayNameShort("ThinGrade All Species")]
        [MandatoryProperty]
        [Unit("%")]
        public double ThinningIntensity
        {
            get { return _thinningGrade; }
        }
        
        /// <summary>
        /// Averages only plots that lost basal area, so it is equal to or higher than
        /// ThinningIntensity. It is never read from a DataRow.
        /// </summary>
        [Description("Thinning grade (% of basal area cut) on thinned plots. Plots without thinning are excluded")]
        [DisplayName("Thinning Grade Partial All Species")]
        [DisplayNameShort("ThinGradePartial All Species")]
        [Unit("%")]
        public double ThinningGradeThinnedPlotsOnly
        {
            get { return _thinningGradeThinnedPlotsOnly; }
        }

        
        /// <summary>
        /// Stems cut per species
        /// </summary>
        [Description("No of stems cut")]
        [DisplayName("Stems Cut Per Species")]
        [DisplayNameShort("N_cut Per Species")]
        [Unit("stems/ha")]
        public SpeciesCollection StemsCut
        {
            // Filled only by calculateBasicCuttingValues, so it stays empty for regeneration, for
            // the placeholder row and for rows loaded from a DataRow.
            get { return _stemsCut; }
        }

        /// <summary>
        /// Stems harvested per species
        /// </summary>
        [Browsable(false)]
        public SpeciesCollection StemsHarvested
        {
            get { return _stemsHarvested; }
        }

            
        
        /// <summary>
        /// Stems cut, total
        /// </summary>
        [Description("Stems cut, all species included. Not necessarily extracted.")]
        [DisplayName("Stems Cut All Species")]
        [DisplayNameShort("N_cut")]
        [Unit("stems/ha")]
        [MandatoryProperty]
        public double StemsCutTotal { get { return _stemsCutTotal; } }

        /// <summary>
        /// Sums of harvested stems and of cut stems minus harvested stems. Both are accumulated in
        /// the same loop as StemsCutTotal.
        /// </summary>
        [Browsable(false)]
        public double StemsHarvestedTotal { get { return _stemsHarvestedTotal; } }
        [Browsable(false)]
        public double StemsCutNotHarvestedTotal { get { return _stemsCutNotHarvestedTotal; } }

        /// <summary>
        /// Taken from the treatment's cutting details and 0 when those are absent. It is not summed
        /// from trees.
        /// </summary>
        [Description("Number of understorey trees removed")]
        [DisplayName("Understorey Cleaned")]
        [Unit("trees/ha")]
        [MandatoryProperty]
        public double StemsUnderstoreyCleaned { get { return _stemsUnderstoreyCleaned; } }

        /// <summary>
        /// Volume cut, total
        /// </summary>        
        [Description("Volume Cut, total")]
        [DisplayName("Volume Cut All Species")]
        [DisplayNameShort("V_cut")]
        [Unit("m³sk/ha")]
        [MandatoryProperty]
        [NumberOfDecimals(4)]
        public double VolumeCutTotal { get { return _volumeCutTotal; } }

        /// <summary>
        /// Volume harvested, total
        /// </summary>        
        [Description("Volume Harvested, total")]
        [DisplayName("Volume Harvested All Species")]
        [DisplayNameShort("V_harv")]
        [Unit("m³sk/ha")]
        [NumberOfDecimals(4)]
        public double VolumeHarvestedTotal { get { return _volumeHarvestedTotal; } }
        
        /// <summary>
        /// Total cut volume divided by total stems cut. It stays 0 when no stems were cut.
        /// </summary>
        [Description("Average tree volume of all felled trees")]
        [DisplayName("Avg Volume Per Felled Tree")]
        [DisplayNameShort("MeanTreeVol_cut")]
        [Unit("m³sk/tree")]
        public double VolPerStemHarv { get { return _volPerStemCut; } }
        
        /// <summary>
        /// The basal-area-weighted diameter is the sum of n·d³ divided by the sum of n·d². With 50
        /// stems at 10 cm and 50 at 30 cm, that gives 1,400,000 / 50,000 = 28 cm.
        /// </summary>
        [Description("Mean diameter (DGV) of cut stems (basal area weighted mean diameter")]
        [DisplayName("Dgv Cut All Species")]
        [DisplayNameShort("Dgv Cut")]
        [Unit("cm")]
        public double DgvHarv { get { return _dgvCut; } }
        
        /// <summary>
        /// The square root of the sum of n·d² over the stems cut. With the same 50 + 50 stems, that
        /// is √(50,000 / 100) ≈ 22.4 cm.
        /// </summary>
        [Description("Mean diameter (DG) of cut stems (diameter of mean basal area tree)")]
        [DisplayName("Dg Cut All Species")]
        [DisplayNameShort("Dg Cut")]
        [Unit("cm")]
        public double DgHarv { get { return _dgCut; } }
        
        /// <summary>
        /// The same formula restricted to trees of at least 8 cm diameter, divided by the stems cut
        /// minus the stems under 8 cm.
        /// </summary>
        [Description("Mean diameter (DG) of cut stems excluding understorey trees (diameter of mean basal area tree)")]
        [DisplayName("Dg Cut Excl Understorey All Species")]
        [DisplayNameShort("Dg Cut Excl Understorey")]
        [Unit("cm")]
        [Browsable(false)]
        public double DgHarvExclUnderstorey { get { return _dgCut_largeTrees; } }

        /// <summary>
        /// Mean diameter of cut trees, per species
        /// </summary>
        [Description("Mean diameter (DG) per species of cut stems (diameter of mean basal area tree)")]
        [DisplayName("Dg Cut Per Species")]
        [DisplayNameShort("Dg Cut Species")]
        [Unit("cm")]
        [NumberOfDecimals(2)]
        public SpeciesCollection DgHarvSpecies { get { return _dgCutPerSpecies; } }

        /// <summary>
        /// Volume cut, per species
        /// </summary>
        [Description("Volume cut, per species")]
        [DisplayName("Volume Cut Per Species")]
        [DisplayNameShort("V_cutSpecies")]
        [Unit("m³sk/ha")]
        [MandatoryProperty]
        public SpeciesCollection VolumeCut
        {
            get { return _volumeCut; }
        }

        /// <summary>
        /// Volume harvested, per species
        /// </summary>
        [Description("Volume harvested, per species")]
        [DisplayName("Volume Harvested Per Species")]
        [DisplayNameShort("V_harvSpecies")]
        [Unit("m³sk/ha")]
        public SpeciesCollection VolumeHarvested
        {
            get { return _volumeHarvested; }
        }

        private RegenerationType _regenerationType;

        /// <summary>
        /// Regeneration plot type.
        /// </summary>
        [Description("Regeneration method")]
        [DisplayName("Regeneration Method")]
        [DisplayNameShort("RegenMeth")]
        public RegenerationType RegenerationType
        {
            get { return _regenerationType; }
        }

        /// <summary>
        /// Filled only from the regeneration details of a regeneration treatment, and null for
        /// every other row.
        /// </summary>
        private int? _plotId;
        /// <summary>
        /// Id in young forest database
        /// </summary>
        [Description("Plot id from young forest database")]
        [DisplayName("Plot Id YoungForestDb")]
        public int? PlotId
        {
            get { return _plotId; }
        }

        private SpeciesGroupCode _regenerationSpeciesGroup;
        /// <summary>
        /// Regenerated Species Group.
        /// </summary>
        [Description("Regeneration Species Group")]
        [DisplayName("Regeneration Species")]
        [DisplayNameShort("RegenSpecies")]
        [MandatoryProperty]
        public SpeciesGroupCode RegenerationSpeciesGroup
        {
            get { return _regenerationSpeciesGroup; }
        }
        #endregion
        #region array valid for current- and previous-period-only treatments
        /// <summary>
        /// Declared nullable but backed by a plain double, so it is never null. Computed rows
        /// default to 1 (the whole unit) when the treatment gives no area, while DataRow rows
        /// report 0.
        /// </summary>
        [Description("Proportion of treatmentunit area in which treatment was applied.")]
        [DisplayName("Treated Area")]
        [NumberOfDecimals(4)]
        [Unit("Prop.")]
        public double? TreatedArea
        {
            get { return _treatedArea; }
        }
        private double _treatedArea;
        #endregion
        #region array valid for current-period-only treatments
        /// <summary>
        /// Copied from the treatment on the computed path and read from the mandatory Enforced
        /// column on the DataRow path.
        /// </summary>
        [Description("Enforced treatment")]
        [DisplayName("Enforced Treatment")]
        [DisplayNameShort("Enforced")]
        public bool Enforced
        {
            get { return _enforced; }
        }
        private bool _enforced;

        /// <summary>
        /// Breeding level of trees that were planted or naturally regenerated in the period    
        /// </summary>
        [Description("Breeding level")]
        [DisplayName("Breeding Level")]
        [DisplayNameShort("BreedLevel")]
        public BreedingLevel BreedingLevel
        {
            // Taken from a regeneration treatment found in this period or the next, unless the
            // current treatment is a final felling, soil preparation, burning or seed-tree
            // felling.
            get { return _breedingLevel; }
        }

        private BreedingLevel _breedingLevel;
        #endregion

        #region regional prio
        [Description("Priority factor for applied treatment (RegWise)")]
        [DisplayName("Priority Factor")]
        [NumberOfDecimals(4)]
        public double? PriorityFactor { get { return _priority; } }
        private double? _priority;

        [Description("Priority factor for thinning (RegWise)")]
        [DisplayName("Priority Factor Thinning")]
        [NumberOfDecimals(4)]
        public double? PriorityThinningRegWise
        {
            // On the placeholder row this comes from the stand data before the treatment. On
            // treatment rows it is overwritten only when the treatment has its own value.
            get { return _priorityThinningRegWise; }
            set { _priorityThinningRegWise = value; }
        }
        private double? _priorityThinningRegWise;

        [Description("Priority factor for final felling (RegWise)")]
        [DisplayName("Priority Factor Final Felling")]
        [NumberOfDecimals(4)]
        public double? PriorityFinalFellingRegWise
        {
            get { return _priorityFinalFellingRegWise; }
            set { _priorityFinalFellingRegWise = value; }
        }
        private double? _priorityFinalFellingRegWise;
        #endregion

        #region species based thinning data
        /// <summary>
        /// Thinning form
        /// </summary>
        [Description("Thinning form per species (relative diameter, Dg_Cut/Dg_After_Treatment) \r\n<1: thinning from below, >1: thinning from above)")]
        [DisplayName("Thinning Form Per Species")]
        [DisplayNameShort("ThinForm Per Species")]
        [NumberOfDecimals(2)]
        [Unit("ratio")]
        public SpeciesCollection ThinningFormSpecies { get { return _thinningFormPerSpecies; } }

        /// <summary>
        /// Thinning intensity
        /// </summary>
        [Description("Thinning grade per species (% of basal area cut). All plots included, even with no thinning.")]
        [DisplayName("Thinning Grade Per Species")]
        [DisplayNameShort("Thin Grade Species")]
        [NumberOfDecimals(2)]
        [Unit("%")]
        public SpeciesCollection ThinningGradeSpecies { get { return _thinningGradePerSpecies; } }

        #endregion

        /// <summary>
        /// Thinning type Ordinary or biofuel
        /// </summary>
        [Description("Type of thinning performed (Ordinary or biofuel thinning)")]
        [DisplayName("Thinning Type")]
        [DisplayNameShort("ThinningType")]
        public ThinningType ThinningType { get { return _thinningType; } }

        /// <summary>
        /// Is intensive fertilization performed
        /// </summary>
        [Description("Intentive Fertilization (true/false)")]
        [DisplayName("Intensive Fertilzation")]
        [DisplayNameShort("IntensiveFertilzation")]
        public bool IntensiveFertilization { get { return _intensiveFert; } }

        /// <summary>
        /// Overwrites the type derived from the cutting details in the constructor. Nothing else is
        /// recalculated.
        /// </summary>
        public void SetThinningType(ThinningType type)
        {
            _thinningType = type;
        }

        /// <summary>
        /// Copied from the stand data before the treatment. When true, the biomass of wind-thrown
        /// trees is also summed for cleaning and extraction treatments.
        /// </summary>
        [Description("True if TreatmentUnit was wind thrown, otherwise false")]
        [DisplayName("Wind Thrown")]
        public bool StormFellingOccured { get; set; }

        [Description("")]
        [DisplayName("Wind Throw Proportion")]
        [Browsable(true)]
        public double WindThrowProportion { get; set; }

        #region Biomass of cut trees

        /// <summary>
        /// Biomass, stemwood   
        /// </summary>
        [Description("Stem biomass excl bark, ton DM/ha")]
        [DisplayName("Biomass Stem excl. Bark of Cut Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection StemmassCut
        {
            // Returns a new empty collection while biomass has not been calculated, so values
            // written into the returned object are not kept.
            get
            {
                if (_biomassCutTrees == null)
                    return new SpeciesCollection();

                // The same indexing by BiomassType is used by every getter in this region and must
                // match the array order built in calculateBiomass.
                return _biomassCutTrees[(int)BiomassType.Stem];
            }
        }


        /// <summary>
        /// Biomass, bark   
        /// </summary>
        [Description("Bark biomass, ton DM/ha")]
        [DisplayName("Bark of Cut Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection BarkOfCutTrees
        {
            get
            {
                if (_biomassCutTrees == null)
                    return new SpeciesCollection();

                return _biomassCutTrees[(int)BiomassType.Bark];
            }
        }


        [Description("Branch biomass (excl foliage) of cut trees, not necessarily extracted")]
        [DisplayName("Biomass Branches of Cut Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection BranchmassCut
        {
            get
            {
                if (_biomassCutTrees == null)
                    return new SpeciesCollection();

                return _biomassCutTrees[(int)BiomassType.Branch];
            }
        }

        [Description("Dead branch biomass of cut trees, not necessarily extracted")]
        [DisplayName("Biomass Dead Branches of Cut Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection DeadBranchmassCut
        {
            get
            {
                if (_biomassCutTrees == null)
                    return new SpeciesCollection();

                return _biomassCutTrees[(int)BiomassType.DeadBranch];
            }
        }


        [Description("Foliage biomass of cut trees, not necessarily extracted")]
        [DisplayName("Biomass Foliage of Cut Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection NeedlemassCut
        {
            get
            {
                if (_biomassCutTrees == null)
                    return new SpeciesCollection();

                return _biomassCutTrees[(int)BiomassType.Needle];
            }
        }

        [Description("Biomass stump and root > 5 mm of cut trees, not necessarily extracted")]
        [DisplayName("Biomass Roots > 5 mm of Cut Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection RootmassCut
        {
            get
            {
                if (_biomassCutTrees == null)
                    return new SpeciesCollection();

                return _biomassCutTrees[(int)BiomassType.StumpAndRoot5mm];
            }
        }

        [Description("Biomass roots 2 - 5 mm of cut trees, not necessarily extracted")]
        [DisplayName("Biomass Roots 2-5 mm of Cut Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection FineRootmassCut
        {
            get
            {
                if (_biomassCutTrees == null)
                    return new SpeciesCollection();

                return _biomassCutTrees[(int)BiomassType.Root2to5mm];
            }
        }

        [Description("Biomass of whole trees cut including root >= 2 mm")]
        [DisplayName("Biomass Total of Cut Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection AllFractions
        {
            get
            {
                if (_biomassCutTrees == null)
                    return new SpeciesCollection();

                // The total fraction is summed from each tree's own Total value and is not the sum
                // of the collections above.
                return _biomassCutTrees[(int)BiomassType.Total];
            }
        }



        [Description("Stem biomass excl bark of cut trees, ton DM/ha")]
        [DisplayName("Biomass Stem excl. Bark of Cut Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double StemmassCutAllSpecies
        {
            // Each all-species value totals the matching per-species getter, so it relies on that
            // getter's empty collection when no biomass exists.
            get { return StemmassCut.GetTotal(); }
        }

        [Description("Bark biomass of cut trees, ton DM/ha")]
        [DisplayName("Biomass Bark of Cut Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double BarkmassCutAllSpecies
        {
            get { return BarkOfCutTrees.GetTotal(); }
        }

        [Description( "Branch biomass (excl foliage) of cut trees, not necessarily extracted" )]
        [DisplayName("Biomass Branches of Cut Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double BranchmassCutAllSpecies
        {
            get { return BranchmassCut.GetTotal(); }
        }

        [Description("Dead branch biomass of cut trees, not necessarily extracted")]
        [DisplayName("Biomass Dead Branches of Cut Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double DeadBranchmassCutAllSpecies
        {
            get { return DeadBranchmassCut.GetTotal(); }
        }

        [Description( "Needle biomass of cut trees, not necessarily extracted")]
        [DisplayName("Biomass Foliage of Cut Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double NeedlemassCutAllSpecies
        {
            get { return NeedlemassCut.GetTotal(); }
        }

        [Description( "Biomass stump and root ≥ 5 mm of cut trees, not necessarily extracted" )]
        [DisplayName("Biomass Roots ≥ 5 mm of Cut Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double RootmassCutAllSpecies
        {
            get { return RootmassCut.GetTotal(); }
        }

        [Description( "Biomass roots 2-5 mm of cut trees, not necessarily extracted" )]
        [DisplayName("Biomass Roots 2-5 mm of Cut Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double FineRootmassCutAllSpecies
        {
            get { return FineRootmassCut.GetTotal(); }
        }

        [Description( "Biomass of cut trees, not necessarily extracted" )]
        [DisplayName("Biomass Total of Cut Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double AllFractionsAllSpecies
        {
            get { return AllFractions.GetTotal(); }
        }

        #endregion

        #region Biomass of wind thrown trees
        /// <summary>
        /// Biomass, stemwood   
        /// </summary>
        [Description("Storm-thrown biomass excl bark, ton DM/ha")]
        [DisplayName("Biomass Storm-thrown excl. Bark of Cut Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection StemmassWindthrown
        {
            // Reads the storm-thrown array, filled only when the stand was wind thrown and the
            // treatment is a cleaning or extraction. Otherwise a new empty collection is returned.
            get
            {
                if (_biomassWindthrownTrees == null)
                    return new SpeciesCollection();

                return _biomassWindthrownTrees[(int)BiomassType.Stem];
            }
        }


        /// <summary>
        /// Biomass, bark   
        /// </summary>
        [Description("Storm-thrown bark biomass, ton DM/ha")]
        [DisplayName("Bark of Storm-thrown Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection BarkOfWindthrownTrees
        {
            get
            {
                if (_biomassWindthrownTrees == null)
                    return new SpeciesCollection();

                return _biomassWindthrownTrees[(int)BiomassType.Bark];
            }
        }


        [Description("Branch biomass (excl foliage) of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Branches of Storm-thrown Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection BranchmassWindThrown
        {
            get
            {
                if (_biomassWindthrownTrees == null)
                    return new SpeciesCollection();

                return _biomassWindthrownTrees[(int)BiomassType.Branch];
            }
        }

        [Description("Dead branch biomass of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Dead Branches of Storm-thrown Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection DeadBranchmassWindthrown
        {
            get
            {
                if (_biomassWindthrownTrees == null)
                    return new SpeciesCollection();

                return _biomassWindthrownTrees[(int)BiomassType.DeadBranch];
            }
        }


        [Description("Foliage biomass of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Foliage of Storm-thrown Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection NeedlemassWindthrown
        {
            get
            {
                if (_biomassWindthrownTrees == null)
                    return new SpeciesCollection();

                return _biomassWindthrownTrees[(int)BiomassType.Needle];
            }
        }

        [Description("Biomass stump and root > 5 mm of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Roots > 5 mm of Storm-thrown Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection RootmassWindthrown
        {
            get
            {
                if (_biomassWindthrownTrees == null)
                    return new SpeciesCollection();

                return _biomassWindthrownTrees[(int)BiomassType.StumpAndRoot5mm];
            }
        }

        [Description("Biomass roots 2 - 5 mm of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Roots 2-5 mm of Storm-thrown Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection FineRootmassWindthrown
        {
            get
            {
                if (_biomassWindthrownTrees == null)
                    return new SpeciesCollection();

                return _biomassWindthrownTrees[(int)BiomassType.Root2to5mm];
            }
        }

        [Description("Biomass of whole trees storm-thrown including root >= 2 mm")]
        [DisplayName("Biomass Total of Storm-thrown Trees")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_PER_SPECIES)]
        [NumberOfDecimals(5)]
        public SpeciesCollection WindthrownAllFractions
        {
            get
            {
                if (_biomassWindthrownTrees == null)
                    return new SpeciesCollection();

                return _biomassWindthrownTrees[(int)BiomassType.Total];
            }
        }



        [Description("Stem biomass excl bark of storm-thrown trees, ton DM/ha")]
        [DisplayName("Biomass Stem excl. Bark of Storm-thrown Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double StemmassWindthrownAllSpecies
        {
            // Unlike the other totals in this region, this getter checks the array itself and
            // returns 0 directly instead of totalling an empty collection.
            get
            {
                if (_biomassWindthrownTrees == null)
                    return 0;
                return _biomassWindthrownTrees[(int)BiomassType.Stem].GetTotal();
            }
        }
        
        [Description("Bark biomass of storm-thrown trees, ton DM/ha")]
        [DisplayName("Biomass Bark of Storm-thrown Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double BarkmassWindthrownAllSpecies
        {
            // Totals the per-species storm-thrown collection, which is a new empty collection when
            // no wind-thrown biomass was calculated.
            get { return BarkOfWindthrownTrees.GetTotal(); }
        }

        [Description("Branch biomass (excl foliage) of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Branches of Storm-thrown Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double BranchmassWindthrownAllSpecies
        {
            get { return BranchmassWindThrown.GetTotal(); }
        }

        [Description("Dead branch biomass of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Dead Branches of Storm-thrown Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double DeadBranchmassWindthrownAllSpecies
        {
            get { return DeadBranchmassWindthrown.GetTotal(); }
        }

        [Description("Needle biomass of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Foliage of Storm-thrown Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double NeedlemassWindthrownAllSpecies
        {
            get { return NeedlemassWindthrown.GetTotal(); }
        }

        [Description("Biomass stump and root ≥ 5 mm of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Roots ≥ 5 mm of Storm-thrown Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double RootmassWindthrownAllSpecies
        {
            get { return RootmassWindthrown.GetTotal(); }
        }

        [Description("Biomass roots 2-5 mm of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Roots 2-5 mm of Storm-thrown Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double FineRootmassWindthrownAllSpecies
        {
            get { return FineRootmassWindthrown.GetTotal(); }
        }

        [Description("Biomass of storm-thrown trees, not necessarily extracted")]
        [DisplayName("Biomass Total of Storm-thrown Trees All Species")]
        [Unit("ton DM/ha")]
        [Category(BIOMASS_WIND_ALL_SPECIES)]
        [NumberOfDecimals(5)]
        public double WindthrownAllFractionsAllSpecies
        {
            get { return WindthrownAllFractions.GetTotal(); }
        }
        #endregion

        #region private methods 
        private void assignDouble(ref double variable, DataRow row, string column)
        {
            if (row.Table.Columns.Contains(column) && !row.IsNull(column))
                variable = Convert.ToDouble(row[column]);
        }

        /// <summary>
        /// Enum.ToObject accepts an integral column value and throws when T is not an enum or the
        /// value is not an integral type. The value is not checked against the defined members.
        /// </summary>
        private void assignEnum<T>(ref T variable, DataRow row, string column)
        {
            if (row.Table.Columns.Contains(column) && !row.IsNull(column))
                variable = (T)Enum.ToObject(typeof(T), row[column]);
        }

        /// <summary>
        /// Sets ManagementSystem from the first control table of this period that has a property
        /// named ManagementSystem of exactly type TreatmentManagement. A nullable property of that
        /// type would not match. When the array is too short, the entry is null or no table
        /// matches, the current value stays as it is.
        /// </summary>
        private void setManagementSystem(TreatmentUnit tUnit, int period)
        {
            if (tUnit.TreatmentControlCategoryArray.Length <= period)
                return; // period is outside of the specified array -> no control tables
            
            // find control table that specifies the management system for the current treatment unit
            // if there are no treatments with management system specified, it is set to none
            if (tUnit.TreatmentControlCategoryArray[period] == null)
                return; //no control tables

            foreach (var cTable in tUnit.TreatmentControlCategoryArray[period].AllControlTables)
            {
                var msProperty = cTable.GetType().GetProperty("ManagementSystem");
                if (msProperty != null && msProperty.PropertyType == typeof (TreatmentManagement))
                {
                    var ms = (TreatmentManagement)msProperty.GetValue(cTable);
                    ManagementSystem = ms;
                    // The first match wins, so the order of AllControlTables decides the value
                    // when several tables carry a management system.
                    break;
                }
            }
        }
        #endregion


        /// <summary>
        /// Fills one row for the treatment at treatmentIndex, where a negative index means a row
        /// with no treatment. Shared values come first; then the treatment type selects the
        /// regeneration, cleaning or cutting calculation. rowNumber, when given, replaces
        /// treatmentIndex as the visible row number.
        /// </summary>
        private TreatmentData(TreatmentUnit treatmentUnit, int period, int treatmentIndex, int? rowNumber = null)
        {
            ForestData before = treatmentUnit.GetBefore(period);

            StormFellingOccured = before.WindThrow;
            WindThrowProportion = before.WindThrowProportion;

            setManagementSystem(treatmentUnit, period);

            const TreatmentType regenerationTypes = TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration;
            // The same type mask is used for the current and the next period, so a regeneration
            // planned in period + 1 can still supply this row's breeding level.
            Treatment regTreatment = treatmentUnit.Treatments.FindTreatment(period, regenerationTypes, period + 1, regenerationTypes);

            //invalid treatment index indicates output without treatment.
            if (treatmentIndex < 0)
            {
                // Placeholder row: only the breeding level, year and stand priorities are filled.
                // Treatment and thinning type are None and every cutting and biomass field stays 0
                // or null.
                if (regTreatment != null)
                    _breedingLevel = regTreatment.RegenerationDetails.BreedingLevel;

                _treatment = TreatmentType.None;
                _thinningType = ThinningType.None;
                _rowNo = 0;
                _year = treatmentUnit.GetYear(period);
                _priorityThinningRegWise = before.PriorityThinningRegWise;
                _priorityFinalFellingRegWise = before.PriorityFinalFellingRegWise;
                return;
            }

            Treatment treatment = treatmentUnit.Treatments[period][treatmentIndex];

            // Felling, soil preparation, burning and seed-tree felling come before the
            // regeneration, so their rows do not report the new stand's breeding level.
            if ((regTreatment != null) && ((treatment.TreatmentType & (TreatmentType.FinalFelling | TreatmentType.SoilPreparation | TreatmentType.Burning | TreatmentType.FinalFellingSeedTrees)) == 0))
                _breedingLevel = regTreatment.RegenerationDetails.BreedingLevel;

            _treatment = treatment.TreatmentType;
            
            if (TreatmentCollection.IsThinning(_treatment))
            {
                // Missing cutting details give an Ordinary thinning with number Unknown. Biofuel
                // is chosen only when BiofuelThinning is explicitly true.
                _thinningType = (treatment.CuttingDetails?.BiofuelThinning ?? false) ? ThinningType.Biofuel : ThinningType.Ordinary;
                _thinningNumber = treatment.CuttingDetails?.ThinningNumber ?? ThinningNumber.Unknown;
            }

            _enforced = treatment.Enforced;

            // The row number counts only the treatments that are written out, while treatmentIndex
            // counts all treatments of the period. The tree filters in the cutting and biomass
            // sums compare against the treatment index, so it must be assigned before those
            // calculations run.
            _rowNo = rowNumber ?? treatmentIndex;
            _treatmentIndex = treatmentIndex;

            _yearOffset = treatment.YearOffset;
            _year = treatmentUnit.GetYear(period) + _yearOffset;
            // A treatment without its own treated area counts as covering the whole unit, with a
            // value of 1.
            _treatedArea = treatment.TreatedArea ?? 1;
            if (treatment.Priority.HasValue)
            {
                _priority = treatment.Priority.Value;
            }
            if (treatment.PriorityThinningRegWise.HasValue)
            {
                _priorityThinningRegWise = treatment.PriorityThinningRegWise.Value;
            }
            if (treatment.PriorityFinalFellingRegWise.HasValue)
            {
                _priorityFinalFellingRegWise = treatment.PriorityFinalFellingRegWise.Value;
            }

            _stemsUnderstoreyCleaned = treatment.CuttingDetails?.UnderstoreyStemsCleaned ?? 0;
            _checkerboardColor = treatment.CheckerboardColor;

            // Only the first matching branch runs. A type that has both regeneration and felling
            // bits is handled as regeneration only, and calculateBasicCuttingValues therefore runs
            // at most once, so its 0.001 scaling is applied once.
            if ((_treatment & regenerationTypes) > 0)
                calculateValuesForRegeneration(treatment);
            else if ((_treatment & TreatmentCollection.Cleaning) > 0)
                calculateValuesForCleaning(treatmentUnit, period);
            else if ((_treatment & TreatmentCollection.Felling) > 0)
                calculateValuesForCutting(treatmentUnit, period, treatment);

            // The short-circuit reads FertilizationDetails only when the Fertilization bit is set,
            // and it must then be non-null.
            _intensiveFert = (_treatment & TreatmentType.Fertilization) > 0 && treatment.FertilizationDetails.Intensive;

            if ((_treatment & (TreatmentCollection.Cleaning | TreatmentCollection.Extraction)) > 0)
            {
                // The cut-tree biomass uses each tree's stems cut in the period, and the
                // storm-thrown biomass uses the tree's wind mortality for the period. Both go
                // through the same _treatmentIndex filter.
                _biomassCutTrees = calculateBiomass(treatmentUnit, period, (t, p) => { return t.GetStemsCut(p); });

                if (before.WindThrow)
                    _biomassWindthrownTrees = calculateBiomass(treatmentUnit, period, (t, p) => { return t.WindMortalityArray[p]; });
            }
        }

        /// <summary>
        /// Creates one result row per treatment of the period that does not originate from the database
        /// and adds the rows to the result rows.
        /// </summary>
        public TreatmentData(TreatmentUnit treatmentUnit, int period, List<object> resultRows)
        {
            // Indexed by period, so period must be a valid index of the unit's treatment array.
            var periodTreatments = treatmentUnit.Treatments[period];

            var newOutputRows = new List<TreatmentData>();
            int numberOfTreatments = periodTreatments.Length;
            var rowNumber = 0;
            // treatmentIndex counts every treatment while rowNumber counts only those written out.
            // For treatments [from database, new, new] the rows get indexes 1 and 2 and row
            // numbers 0 and 1.
            for (int treatmentIndex = 0; treatmentIndex < numberOfTreatments; treatmentIndex++)
            {
                Treatment treatment = periodTreatments[treatmentIndex];
                if (!treatment.DataBaseOrigin)
                {
                    newOutputRows.Add(new TreatmentData(treatmentUnit, period, treatmentIndex, rowNumber));
                    rowNumber++;
                }
            }
            
            // A period where every treatment came from the database, or that has no treatments,
            // still gets one row, built with index -1 and row number 0.
            if (newOutputRows.Count == 0)
            {
                //output at least one output-row even when there are no treatments that we output data for.
                newOutputRows.Add(new TreatmentData(treatmentUnit, period, -1, 0));
            }

            // Sets the management system on the object being constructed. The rows added to
            // resultRows set their own in the private constructor.
            setManagementSystem(treatmentUnit, period);

            resultRows.AddRange(newOutputRows);
        }

        #region biomass method
        /// <summary>
        /// Sums biomass per fraction and species for the trees this row counts. Each tree adds
        /// stems × its per-tree biomass for the period, where stems is the selector's value scaled
        /// by the prediction unit's weight and expansion factor. Trees with no stems or no biomass
        /// for the period are skipped.
        /// </summary>
        private SpeciesCollection[] calculateBiomass(TreatmentUnit treatmentUnit, int period, Func<Tree, int, double> stemsPerPeriod)
        {
            var numberOfBiomassTypes = Biomass.BiomassData.BiomassTypeLength;
            var biomass = new SpeciesCollection[numberOfBiomassTypes];
            for (int i = 0; i < numberOfBiomassTypes; i++)
                biomass[i] = new SpeciesCollection();

            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                // A per-hectare multiplier. For example, weight 0.5 and expansion factor 40 turn
                // one selected stem into 20 stems per hectare.
                double treeExpansionFactor = predictionUnit.Weight * predictionUnit.TreeExpansionFactor;
                foreach (Tree tree in predictionUnit.Trees)
                {
                    int? index = tree.IndexOfTreatmentThatCutStemsInPeriod(period);
                    // A tree with no recorded cutting treatment, or one whose first cutting
                    // treatment matches this row, is counted. This stops a tree cut by two
                    // treatments in the same period from being added to two rows. The check
                    // compares against _treatmentIndex, so it must be set before this runs.
                    if (!index.HasValue || index.Value == _treatmentIndex)
                    {
                        // output for each treatment that has cut this period
                        double stemsCut = treeExpansionFactor * stemsPerPeriod(tree, period);
                        if (stemsCut > 0 && tree.BiomassArray[period] != null)
                        {
                            TreeBiomass treeBiomass = tree.BiomassArray[period];

                            biomass[(int)BiomassType.Stem][tree.SpeciesGroup] += stemsCut * treeBiomass.Stem;
                            biomass[(int)BiomassType.Bark][tree.SpeciesGroup] += stemsCut * treeBiomass.Bark;
                            biomass[(int)BiomassType.Needle][tree.SpeciesGroup] += stemsCut * treeBiomass.Needle;
                            biomass[(int)BiomassType.Branch][tree.SpeciesGroup] += stemsCut * treeBiomass.Branch;
                            biomass[(int)BiomassType.DeadBranch][tree.SpeciesGroup] += stemsCut * treeBiomass.DeadBranch;
                            biomass[(int)BiomassType.StumpAndRoot5mm][tree.SpeciesGroup] += stemsCut * treeBiomass.StumpAndRoot5mm;
                            biomass[(int)BiomassType.Root2to5mm][tree.SpeciesGroup] += stemsCut * treeBiomass.Root2to5mm;
                            biomass[(int)BiomassType.Total][tree.SpeciesGroup] += stemsCut * treeBiomass.Total;
                        }
                    }
                }
            }

            // Multiplying by 1/1000 turns the kilogram sums into tons, giving for example 2500 kg
            // into 2.5 ton DM/ha.
            for (int i = 0; i < biomass.Length; i++)
                biomass[i] = biomass[i] * (1.0 / 1000); // From kg to ton.

            return biomass;
        }
        #endregion

        #region regeneration based
        /// <summary>
        /// This time increment contains a regeneration treatment so the output would be a new 
        /// regeneration plot.
        /// </summary>
        private void calculateValuesForRegeneration(Treatment treatment)
        {
            //output current regeneration type and regeneration species group
            _regenerationType = treatment.RegenerationDetails.RegenerationType;
            _regenerationSpeciesGroup = treatment.RegenerationDetails.SpeciesGroup;
            _plotId = treatment.RegenerationDetails.PlotId;
        }

        #endregion

        #region cutting based

        /// <summary>
        /// Runs the shared stem and volume sums so cleaning rows report stems and volume cut. The
        /// diameter sums are discarded, so Dg, Dgv and thinning form stay 0 for cleaning.
        /// </summary>
        private void calculateValuesForCleaning(TreatmentUnit treatmentUnit, int period)
        {
            //Just to fil out something in values that otherwise calls this.
            SpeciesCollection d2CutSpecies = new SpeciesCollection();
            SpeciesCollection d3CutSpecies = new SpeciesCollection();
            double d2SumCut, d3SumCut, d2SumCut_largeTrees, d3SumCut_largeTrees;
            calculateBasicCuttingValues(treatmentUnit, period, d2CutSpecies, d3CutSpecies, out d2SumCut, out d3SumCut, out d2SumCut_largeTrees, out d3SumCut_largeTrees);
        }

        /// <summary>
        /// Adds the residual basal area of all prediction units, each already scaled by its weight,
        /// expansion factor and 0.0001.
        /// </summary>
        private double basalAreaAfterOfTreesExistingAtBeginningOfPeriod(TreatmentUnit treatmentUnit, int period, bool includeOverstorey)
        {
            return treatmentUnit.PredictionUnits.Sum(p => { return basalAreaAfterOfTreesExistingAtBeginningOfPeriod(p, period, includeOverstorey); });
        }

        /// <summary>
        /// Adds basal area × residual stems for trees that are valid and not removed in the period,
        /// optionally leaving out overstorey trees. The 0.0001 factor brings the sum to the scale
        /// of the stand basal area it is subtracted from.
        /// </summary>
        private double basalAreaAfterOfTreesExistingAtBeginningOfPeriod(PredictionUnit predictionUnit, int period, bool includeOverstorey)
        {
            double basalAreaAfter = 0.0;

            double predictionUnitTreeExpansionFactor = predictionUnit.TreeExpansionFactor * predictionUnit.Weight;

            foreach (Tree tree in predictionUnit.Trees)
            {
                //if the tree was not included in the treatment it still existed at the beginning.
                if ((includeOverstorey || !tree.IsOverstoreyTree(period, true)) && tree.IsValidAndNotRemoved(true, period))
                {
                    double stemsResidual = predictionUnitTreeExpansionFactor * tree.StemsResidualArray[period];
                    basalAreaAfter += tree.BasalAreaArray[period] * stemsResidual;
                }
            }
            return basalAreaAfter * 0.0001;
        }

        /// <summary>
        /// On this time increment there is a cutting/thinning treatment. The interesting values for
        /// output is volume and num of stems that has been altered during the process of harvesting.
        /// The Dg (afterTreatment, diameter in the basalarea-middle) should also be calculated here.
        /// </summary>
        private void calculateValuesForCutting(TreatmentUnit treatmentUnit, int period, Treatment treatment)
        {
            ForestData before = treatmentUnit.GetBefore(period);
            ForestData after = treatmentUnit.GetAfter(period);

            // HasFlag is called on the Thinning|Selection mask, so this is true when every bit of
            // the treatment type lies inside that mask.
            bool isThinningOrSelection = (TreatmentType.Thinning | TreatmentType.Selection).HasFlag(treatment.TreatmentType);
            bool includeOverstorey = !isThinningOrSelection;

            if (isThinningOrSelection)
            {
                // Inside this block includeOverstorey is false, so basal area both before and
                // after the treatment leaves out overstorey trees.
                double totalBasalAreaBeforeTreatment = includeOverstorey ? before.BasalArea : before.BasalAreaExclOverstorey;
                double totalBasalAreaAfterTreatment = basalAreaAfterOfTreesExistingAtBeginningOfPeriod(treatmentUnit, period, includeOverstorey);
                // Clamped at 0 so a residual sum above the basal area before treatment gives grade
                // 0, not a negative grade. For example, before 20 and after 15 gives cut 5 and a
                // grade of 100·5/20 = 25 %.
                double totalAreaCut = Math.Max(0.0, totalBasalAreaBeforeTreatment - totalBasalAreaAfterTreatment);
                _thinningGrade = totalBasalAreaBeforeTreatment > 0 ? 100 * totalAreaCut / totalBasalAreaBeforeTreatment : 0;
                _thinningGradeThinnedPlotsOnly = calculateThinningGradeThinnedPlotsOnly(treatmentUnit, period, includeOverstorey);
            }
            
            SpeciesCollection d2CutSpecies = new SpeciesCollection();
            SpeciesCollection d3CutSpecies = new SpeciesCollection();

            double d2SumCut, d3SumCut, d2SumCut_exclUnderstorey, d3SumCut_exclUnderstorey;
            // The diameter sums and stem totals from this call feed the two thinning calculations
            // below, so it must run first.
            calculateBasicCuttingValues(treatmentUnit, period, d2CutSpecies, d3CutSpecies, out d2SumCut, out d3SumCut, out d2SumCut_exclUnderstorey, out d3SumCut_exclUnderstorey);
            calculateThinningValuesAllSpecies(after, d2SumCut, d3SumCut, d2SumCut_exclUnderstorey);
            calculateThinningValuesPerSpecies(before, after, d2CutSpecies);
        }

        /// <summary>
        /// Accumulates stems, volumes and diameter sums into the instance fields and the passed
        /// collections without clearing them first. It must therefore run only once per instance,
        /// or the values would be counted twice and the 0.001 volume scaling applied again.
        /// </summary>
        private void calculateBasicCuttingValues(TreatmentUnit treatmentUnit, int period, 
            SpeciesCollection d2CutSpecies, SpeciesCollection d3CutSpecies, out double d2SumCut, out double d3SumCut, 
            out double d2SumCut_exclUnderstorey, out double d3SumCut_exclUnderstorey)
        {
            d2SumCut = 0.0;
            d3SumCut = 0.0;
            d2SumCut_exclUnderstorey = 0.0;
            d3SumCut_exclUnderstorey = 0.0;

            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                double predictionUnitTreeExpansionFactor = predictionUnit.Weight * predictionUnit.TreeExpansionFactor;
                foreach (Tree tree in predictionUnit.Trees)
                {
                    //TreatmentData only takes the first treatment into accound when the
                    //same tree occurs in more than one treatment-object.
                    int? index = tree.IndexOfTreatmentThatCutStemsInPeriod(period);
                    // The same first-treatment rule as the biomass sum applies here, so stems,
                    // volume and diameters of one tree land in only one row per period.
                    // _treatmentIndex must already be assigned when this method runs.
                    if (!index.HasValue || index.Value == _treatmentIndex)
                    {
                        // The stems cut, high-stump stems and harvested stems of the tree are all
                        // scaled by the same per-hectare multiplier.
                        double stemsCut = predictionUnitTreeExpansionFactor * tree.GetStemsCut(period);
                        double stemsStump = predictionUnitTreeExpansionFactor * tree.StemsHighStumpArray[period];
                        double stemsHarvested = predictionUnitTreeExpansionFactor * tree.StemsHarvestedArray[period];
                        //In the log(out) it could happen that two treatmentpackages specifies cutting of
                        //the same tree, so only the first takes the tree into account.

                        if (stemsCut > 0)
                        {
                            double diameter = tree.DiameterArray[period];
                            // d² and d³ are weighted by stems, so their sums give the mean
                            // basal-area diameter, the square root of Σn·d² over Σn, and the
                            // weighted diameter Σn·d³ over Σn·d².
                            double d2 = stemsCut * diameter * diameter;
                            double d3 = d2 * diameter;
                            d2SumCut += d2;
                            d3SumCut += d3;

                            // The volume kept in high stumps, stump stems × the high-stump volume,
                            // is removed from both the cut and the harvested volume.
                            double volumeCutRetainer = stemsCut * tree.VolumeArray[period] - stemsStump * tree.VolumeHighStump;
                            double volumeHarvestedRetainer = Math.Max(stemsHarvested * tree.VolumeArray[period] - stemsStump * tree.VolumeHighStump, 0);

                            d2CutSpecies[tree.SpeciesGroup] += d2;
                            d3CutSpecies[tree.SpeciesGroup] += d3;

                            _stemsCut[tree.SpeciesGroup] += stemsCut;
                            _stemsHarvested[tree.SpeciesGroup] += stemsHarvested;

                            _volumeCut[tree.SpeciesGroup] += volumeCutRetainer;
                            _volumeHarvested[tree.SpeciesGroup] += volumeHarvestedRetainer;

                            _stemsCutTotal += stemsCut;
                            _stemsHarvestedTotal += stemsHarvested;
                            _stemsCutNotHarvestedTotal += (stemsCut - stemsHarvested);

                            _volumeCutTotal += volumeCutRetainer;
                            _volumeHarvestedTotal += volumeHarvestedRetainer;

                            // The 8 cm diameter limit divides trees from the understorey. Smaller
                            // trees only add to the understorey stem count, and larger ones to the
                            // diameter sums without the understorey.
                            if (diameter >= 8.0)
                            {
                                double d2_largeTrees = stemsCut * diameter * diameter;
                                double d3_largeTrees = d2_largeTrees * diameter;
                                d2SumCut_exclUnderstorey += d2_largeTrees;
                                d3SumCut_exclUnderstorey += d3_largeTrees;
                            }
                            else
                            {
                                _stemsCutLessThan8cmDbh += stemsCut;
                            }
                        }
                    }
                }
            }

            // Scales every volume sum by 0.001 together, so the per-species and total volumes stay
            // consistent in the declared m³sk/ha unit.
            _volumeCut *= 0.001;
            _volumeCutTotal *= 0.001;
            _volumeHarvested *= 0.001;
            _volumeHarvestedTotal *= 0.001;
        }

        /// <summary>
        /// Derives the diameters and thinning form from the sums, and does nothing when no stems
        /// were cut, leaving those values at 0.
        /// </summary>
        private void calculateThinningValuesAllSpecies(ForestData after, double d2SumCut, double d3SumCut, double d2SumCut_largeTrees)
        {
            if (_stemsCutTotal > 0)
            {
                _dgvCut = (d3SumCut / d2SumCut);              
                _dgCut = Math.Sqrt(d2SumCut / _stemsCutTotal);
                // Diameter of the mean basal-area tree after the treatment: √(4·BA/π/N) in metres,
                // × 100 for centimetres. For BA 20 and N 500 this gives about 22.6 cm, so a cut Dg
                // of 15 cm yields a form of about 0.66, a thinning from below.
                double dgAfter = Math.Sqrt(after.BasalArea * 4 / Math.PI / after.NoOfStems) * 100;
                if (dgAfter > double.Epsilon)
                {
                    _thinningForm = _dgCut / dgAfter;
                }
                _volPerStemCut = _volumeCutTotal / _stemsCutTotal;
            }

            // Uses only stems of at least 8 cm, so a cut made entirely of understorey leaves the
            // two values without the understorey at 0.
            if (_stemsCutTotal - _stemsCutLessThan8cmDbh > 0)
            {
                double stems = _stemsCutTotal - _stemsCutLessThan8cmDbh;
                _dgCut_largeTrees = Math.Sqrt(d2SumCut_largeTrees / stems);
                if (after.BasalArea - after.BasalAreaUnderstorey > 0)
                {
                    // Applies the same formula to the stand after treatment with the understorey
                    // basal area and stems subtracted.
                    double dgAfter_largeTrees = Math.Sqrt(((after.BasalArea - after.BasalAreaUnderstorey) * 4 / Math.PI) / (after.NoOfStems - after.StemsUnderstorey)) * 100;
                    ThinningFormExclUnderstorey = _dgCut_largeTrees / dgAfter_largeTrees;
                }
            } 
        }

        /// <summary>
        /// Computes, for each species with stems cut, the mean basal-area diameter of the cut
        /// trees, the same diameter after the treatment, their ratio and the percent of the
        /// species' basal area removed. Species without cut stems keep 0.
        /// </summary>
        private void calculateThinningValuesPerSpecies(ForestData before, ForestData after, SpeciesCollection _d2CutSpecies)
        {
            _dgCutPerSpecies = new SpeciesCollection();
            SpeciesCollection dgAfterSpecies = new SpeciesCollection();
            if (_stemsCutTotal > 0)
            {
                foreach (SpeciesGroupCode key in SpeciesCollectionBase<double>.Keys)
                {
                    if (_stemsCut[key] > 0)
                    {
                        _dgCutPerSpecies[key] = Math.Sqrt(_d2CutSpecies[key] / (_stemsCut[key]));
                        dgAfterSpecies[key] = Math.Sqrt(after.SpeciesBasalArea[key] * 4 / Math.PI / (after.SpeciesNoOfStems[key])) * 100;
                        _thinningFormPerSpecies[key] = _dgCutPerSpecies[key] / dgAfterSpecies[key];
                        // Compares the species' basal area after the treatment with the value
                        // before it. For example, 8 before and 6 after gives 25 %.
                        _thinningGradePerSpecies[key] = 100 * (1 - (after.SpeciesBasalArea[key] / before.SpeciesBasalArea[key]));
                    }
                }
            }
        }
        #endregion

        #region Common methods
        
        /// <summary>
        /// Avg thinning % from plots with thinning
        /// </summary>
        private double calculateThinningGradeThinnedPlotsOnly(TreatmentUnit treatmentUnit, int period, bool includeOverstorey)
        {
            double totalBasalAreaBeforeTreatment = 0;
            double totalAreaCut = 0;
            
            foreach (var predictionUnit in treatmentUnit.PredictionUnits)
            {
                var beforeData = predictionUnit.Trees.GetBefore(period);
                // The basal area before the treatment is scaled by the plot weight to match the
                // residual sum, which already includes the weight.
                double basalAreaBeforeTreatment = predictionUnit.Weight * (includeOverstorey ? beforeData.BasalArea : beforeData.BasalAreaExclOverstorey);
                double basalAreaAfterTreatment = basalAreaAfterOfTreesExistingAtBeginningOfPeriod(predictionUnit, period, includeOverstorey);

                double diff = basalAreaBeforeTreatment - basalAreaAfterTreatment;
                if (diff > 0)
                {
                    totalBasalAreaBeforeTreatment += basalAreaBeforeTreatment;
                    totalAreaCut += diff;
                }
            }
            if (totalBasalAreaBeforeTreatment > 0)
            {
                return 100 * totalAreaCut / totalBasalAreaBeforeTreatment;
            }
            return 0;
        }
        #endregion
        #region ICloneable Members
        /// <summary>
        /// Copies every field and gives the copy its own clones of the stems cut, stems harvested
        /// and volume cut collections.
        /// </summary>
        public TreatmentData Clone()
        {
            TreatmentData ret = (TreatmentData) MemberwiseClone();

            ret._stemsCut = _stemsCut.Clone();
            ret._stemsHarvested = _stemsHarvested.Clone();
            ret._volumeCut = _volumeCut.Clone();

            return ret;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The ICloneable implementation returns the same copy as the typed Clone method.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
        /// <summary>
        /// Nullable. It is null on computed rows when no control table supplies a value, and None
        /// or the column value on rows read from a DataRow.
        /// </summary>
        [Description("Management System of the current generation")]
        [DisplayName("Management System")]
        [MandatoryProperty]
        public TreatmentManagement? ManagementSystem
        {
            get { return _managementSystem; }
            set { _managementSystem = value; }
        }

        /// <summary>
        /// Taken from the treatment on computed rows, read from the CheckerboardColor column on
        /// stored rows, and None otherwise.
        /// </summary>
        [Description("Color of the checkerboard plot that this treatment was performed on")]
        [DisplayName("Checkerboard Color")]
        [MandatoryProperty]
        public CheckerboardColor CheckerboardColor
        {
            get { return _checkerboardColor; }
            set { _checkerboardColor = value; }
        }
    }
}
