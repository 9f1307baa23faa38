/*
 * Computes and holds the biomass of a treatment unit for one period, before or after treatment,
 * split by fraction and by species group. The fractions are stem, branches, dead branches,
 * foliage, bark, two root classes and total. The constructor takes each prediction unit's
 * per-fraction species collections, converts them to tons and keeps them per prediction unit. It
 * also adds them, with each unit's Weight, into the treatment-unit collections, then derives
 * all-species, above-ground and below-ground sums and the stem wood density. The attributed
 * properties expose these values as results, and Clone gives an independent deep copy.
 * GetBiomassParameters is a separate static helper that derives per-tree age, radial growth and
 * breast-height diameter for a period.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Biomass;


[TreatmentUnitResult(false, "Biomass", IncludeInInitialState = true)]
[HelpPage("Biomass_Results", HelpPageType.Wiki)]
public class BiomassData : ICloneable {
    #region Data
    /// <summary>
    /// Number of BiomassType members, 8 here. It sizes every fraction array, so the enum values
    /// must run from 0 without gaps to serve as indices.
    /// </summary>
    public static int BiomassTypeLength =
        Enum.GetNames(typeof(BiomassType)).Length;

    private const string BIOMASS_ALL_SPECIES = "Biomass Fractions All Species";
    private const string BIOMASS_PER_SPECIES = "Biomass Fractions Per Species";
    /// <summary>
    /// One SpeciesCollection per BiomassType, indexed by the enum value, holding the treatment-unit
    /// totals per species group in tons.
    /// </summary>
    private SpeciesCollection[] _biomass;
    private double _totalMassTotal;
    private double _belowGroundTotal;
    private double _aboveGroundTotal;
    private double? _woodDensityTrees;
    /// <summary>
    /// For each prediction unit, its own unweighted fraction arrays in tons, keyed by
    /// PredictionUnitGuid.
    /// </summary>
    private Dictionary<Guid, SpeciesCollection[]> _predictionUnitMasses;
    #endregion

    #region Properties

    #region All Species
    /// <summary>
    /// The all-species fraction properties sum the matching collection over all species groups each
    /// time they are read.
    /// </summary>
    [System.ComponentModel.Description("Stem biomass (excl bark) of all trees")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Stems All Species")]
    [System.ComponentModel.Category(BIOMASS_ALL_SPECIES)]
    public double StemBiomassAllSpecies { get { return _biomass[(int)BiomassType.Stem].GetTotal(); } }

    [System.ComponentModel.Description("Branch biomass (excl foliage) of all trees")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Branches All Species")]
    [System.ComponentModel.Category(BIOMASS_ALL_SPECIES)]
    public double BranchBiomassAllSpecies { get { return _biomass[(int)BiomassType.Branch].GetTotal(); } }

    [System.ComponentModel.Description("Dead branch biomass of all trees")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Dead Branches All Species")]
    [System.ComponentModel.Category(BIOMASS_ALL_SPECIES)]
    public double DeadBranchBiomassAllSpecies { get { return _biomass[(int)BiomassType.DeadBranch].GetTotal(); } }

    [System.ComponentModel.Description("Bark biomass of all trees")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Bark All Species")]
    [System.ComponentModel.Category(BIOMASS_ALL_SPECIES)]
    public double BarkBiomassAllSpecies { get { return _biomass[(int)BiomassType.Bark].GetTotal(); } }

    [System.ComponentModel.Description("Foliage biomass of all trees")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Foliage All Species")]
    [System.ComponentModel.Category(BIOMASS_ALL_SPECIES)]
    public double NeedleBiomassAllSpecies { get { return _biomass[(int)BiomassType.Needle].GetTotal(); } }

    [System.ComponentModel.Description("Biomass stump and root ≥ 5 mm of all trees")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Stump and Roots ≥ 5 mm of All Species")]
    [System.ComponentModel.Category(BIOMASS_ALL_SPECIES)]
    public double StumpAndRootBiomassAllSpecies { get { return _biomass[(int)BiomassType.StumpAndRoot5mm].GetTotal(); } }

    [System.ComponentModel.Description("Biomass roots 2-5 mm of all trees")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Roots 2-5 mm of All Species")]
    [System.ComponentModel.Category(BIOMASS_ALL_SPECIES)]
    public double MediumRootBiomassAllSpecies { get { return _biomass[(int)BiomassType.Root2to5mm].GetTotal(); } }

    /// <summary>
    /// Precomputed in the constructor from the Total fraction rather than summed on read.
    /// </summary>
    [System.ComponentModel.Description("Total biomass (all fractions) of all trees")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Total All Species")]
    [System.ComponentModel.Category(BIOMASS_ALL_SPECIES)]
    public double TotalMassTotal { get { return _totalMassTotal; } }

    /// <summary>
    /// Derived as total minus below-ground, so any mass in Total outside the two root fractions
    /// counts as above ground.
    /// </summary>
    [System.ComponentModel.Description("Total biomass above ground (=Stem (incl bark) + branches (incl needles) + dead branches)")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Above Ground All Species")]
    public double AboveGroundMassTotal { get { return _aboveGroundTotal; } }

    [System.ComponentModel.Description("Total biomass below ground (=Biomass Roots > 5 mm + Biomass Roots 2-5 mm)")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Below Ground All Species")]
    public double BelowGroundMassTotal { get { return _belowGroundTotal; } }
    #endregion

    #region Per Species
    /// <summary>
    /// The per-species properties return the stored collections themselves, so a caller changing
    /// one alters this object's data, and the precomputed totals are not updated.
    /// </summary>
    [System.ComponentModel.Description("Stem biomass (excl bark) per species")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Stems")]
    [System.ComponentModel.Category(BIOMASS_PER_SPECIES)]
    public SpeciesCollection Stemmass { get { return _biomass[(int)BiomassType.Stem]; } }

    [System.ComponentModel.Description("Branch biomass (excl needles)")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Branches")]
    [System.ComponentModel.Category(BIOMASS_PER_SPECIES)]
    public SpeciesCollection Branchmass { get { return _biomass[(int)BiomassType.Branch]; } }

    [System.ComponentModel.Description("Dead branch biomass")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Dead Branches")]
    [System.ComponentModel.Category(BIOMASS_PER_SPECIES)]
    public SpeciesCollection DeadBranchmass { get { return _biomass[(int)BiomassType.DeadBranch]; } }

    [System.ComponentModel.Description("Foliage biomass")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Foliage")]
    [System.ComponentModel.Category(BIOMASS_PER_SPECIES)]
    public SpeciesCollection Needlemass { get { return _biomass[(int)BiomassType.Needle]; } }

    [System.ComponentModel.Description("Bark biomass")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Bark")]
    [System.ComponentModel.Category(BIOMASS_PER_SPECIES)]
    public SpeciesCollection Barkmass { get { return _biomass[(int)BiomassType.Bark]; } }

    [System.ComponentModel.Description("Biomass stump and root > 5 mm")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Roots > 5 mm")]
    [System.ComponentModel.Category(BIOMASS_PER_SPECIES)]
    public SpeciesCollection Rootmass { get { return _biomass[(int)BiomassType.StumpAndRoot5mm]; } }

    [System.ComponentModel.Description("Root 2-5 mm biomass")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Roots 2-5 mm")]
    [System.ComponentModel.Category(BIOMASS_PER_SPECIES)]
    public SpeciesCollection RootMediummass { get { return _biomass[(int)BiomassType.Root2to5mm]; } }

    [System.ComponentModel.Description("Biomass total (all fractions)")]
    [Unit("ton DM/ha")]
    [System.ComponentModel.DisplayName("Biomass Total")]
    [System.ComponentModel.Category(BIOMASS_PER_SPECIES)]
    public SpeciesCollection TotalMass { get { return _biomass[(int)BiomassType.Total]; } }
    #endregion

    [System.ComponentModel.Description("Wood density of tree stems inkl bark (biomass / vol m3sk). " +
                                       "Not calculated on saplings plots or if volume is less than 3 m3sk/ha")]
    [Unit("(kg/dm3sk)")]
    [System.ComponentModel.DisplayName("Wood Density Trees")]
    public double? WoodDensityTrees { get { return _woodDensityTrees; } }
    #endregion

    #region Helper methods
    public SpeciesCollection[] GetPredictionUnitBiomass(Guid predictionUnitGuid) {
        // Returns the stored array itself, not a copy; an unknown GUID throws KeyNotFoundException
        // from the dictionary indexer.
        return _predictionUnitMasses[predictionUnitGuid];
    }
    #endregion

    #region Constructor
    /// <summary>
    /// PredictionUnits must have distinct GUIDs, since Dictionary.Add throws on a duplicate, and
    /// each prediction unit must have biomass for the requested period.
    /// </summary>
    public BiomassData(TreatmentUnit treatmentUnit, int period, bool before) {
        _predictionUnitMasses = new Dictionary<Guid, SpeciesCollection[]>();
        _biomass = new SpeciesCollection[BiomassTypeLength];

        for (int i = 0; i < BiomassTypeLength; i++)
        {
            _biomass[i] = new SpeciesCollection();
        }

        foreach (PredictionUnit p in treatmentUnit.PredictionUnits)
        {
            SpeciesCollection[] pbio = getBiomass(p, period, before);
            _predictionUnitMasses.Add(p.PredictionUnitGuid, pbio);
            for (int i = 0; i < _biomass.Length; i++)
            {
                // Adds each unit's collection for this fraction into the treatment-unit
                // collection, with the unit's Weight as factor.
                _biomass[i].Add(pbio[i], p.Weight);
            }
        }

        _totalMassTotal = 0;
        _belowGroundTotal = 0;
        // Iterates the static set of species group keys, so every group is visited even if it
        // holds no mass.
        foreach (SpeciesGroupCode s in SpeciesCollection.Keys)
        {
            _totalMassTotal += _biomass[(int)BiomassType.Total][s];
            _belowGroundTotal += _biomass[(int)BiomassType.Root2to5mm][s] + _biomass[(int)BiomassType.StumpAndRoot5mm][s];
        }
        // Example: a total of 120 t/ha and roots of 30 t/ha give an above-ground mass of 90 t/ha.
        _aboveGroundTotal = _totalMassTotal - _belowGroundTotal;

        // Volume and plot types come from the same period and the same before/after state as the
        // biomass, so the density compares like with like.
        ForestData data = before ? treatmentUnit.GetBefore(period) : treatmentUnit.GetAfter(period);
        double totalVolume = data.Volume;
        PlotTypes plotType = data.PlotTypes;
        // stemBark is stem mass including bark; the density divides it by volume.
        double stemBark = _biomass[(int)BiomassType.Stem].GetTotal() + _biomass[(int)BiomassType.Bark].GetTotal();
        // Null on a stand with a sapling plot, under 3 m3sk/ha or with no stem and bark mass, which
        // avoids dividing by zero and marks the value as absent.
        _woodDensityTrees = ((plotType & PlotTypes.Saplings) == 0 && totalVolume >= 3 && stemBark > 0.0) ? stemBark / totalVolume : (double?)null;
    }
    #endregion

    #region Methods
    public BiomassData Clone() {
        // MemberwiseClone copies the totals and the density. The two containers are then replaced
        // so that the copy shares no collections with the original.
        BiomassData data = (BiomassData)MemberwiseClone();
        data._biomass = new SpeciesCollection[BiomassTypeLength];
        for (int i = 0; i < _biomass.Length; i++)
        {
            data._biomass[i] = _biomass[i].Clone();
        }
        data._predictionUnitMasses = new Dictionary<Guid, SpeciesCollection[]>();
        // Each per-unit array is recreated and each collection cloned, so editing the copy's
        // prediction unit data leaves the source intact.
        foreach (Guid pid in _predictionUnitMasses.Keys)
        {
            SpeciesCollection[] bio = _predictionUnitMasses[pid];
            SpeciesCollection[] masses = new SpeciesCollection[bio.Length];
            data._predictionUnitMasses.Add(pid, masses);
            for (int i = 0; i < masses.Length; i++)
            {
                masses[i] = bio[i].Clone();
            }
        }
        return data;
    }
    #endregion

    #region Privates
    private static SpeciesCollection[] getBiomass(PredictionUnit p, int period,
                                                  bool before) {
        SpeciesCollection[] biomass = new SpeciesCollection[BiomassTypeLength];
        // Reads the tree list state before or after treatment in the period, matching the caller's
        // choice.
        PredictionUnitBiomass pubm = before ? p.Trees.GetBefore(period).Biomass : p.Trees.GetAfter(period).Biomass;
        for (int i = 0; i < biomass.Length; i++)
        {
            // Cloning before scaling keeps the prediction unit's own values in kilograms. Values
            // is read in BiomassType order and must hold at least BiomassTypeLength entries.
            biomass[i] = pubm.Values[i].Clone();
            biomass[i].Multiply(0.001); // Compute ton / ha from kg / ha.
        }
        return biomass;
    }

    /// <summary>
    /// Fills the out values from the tree's per-period arrays. For an ingrown tree, radial growth
    /// comes from this period's growth. For period 0, or a tree that was a sapling in the previous
    /// period, it comes from diameter over age, and otherwise from the previous period's growth.
    /// </summary>
    public static void GetBiomassParameters(Tree t, int period, out double age, out double radiusGrowth, out double diameterBH) {
        age = t.AgeBHArray[period];
        if (t.TreeCategoryArray[period] == TreeCategoryType.IngrownTree)
        {
            radiusGrowth = 50f * t.GrowthArray[period];
        }
        else
        {
            // Example: a diameter of 20 and an age of 40 give 50 * (20 / 40 * 5) = 125.
            if (period == 0)
            {
                // Earlier we treated all trees in Period 0 as ingrown trees and avoided computing radial growth. The new approach is to calculate
                // the mean annual radial “growth” from diameter and tree age.
                radiusGrowth = 50.0 * (t.DiameterArray[period] / age * 5);
            }
            else
            {
                // The category checks look at the previous period to tell how the tree entered
                // this one.
                int prev = period - 1;
                if (t.TreeCategoryArray[prev] == TreeCategoryType.Sapling
                 || t.TreeCategoryArray[prev] == TreeCategoryType.WaitingSapling)
                {
                    // A sapling in the last simulated period. Compute MAI radial growth from diameter and age.
                    radiusGrowth = 50.0 * (t.DiameterArray[period] / age * 5);
                }
                else
                {
                    // It was a tree in last period so there is always a radial growth.
                    radiusGrowth = 50f * t.GrowthArray[period - 1];
                }
            }
        }
        // Zero or negative growth is replaced by 5, while a NaN result fails the comparison and is
        // kept.
        if (radiusGrowth < double.Epsilon) radiusGrowth = 5;
        // Example: a diameter of 25 gives a diameterBH of 250.
        diameterBH = 10f * t.DiameterArray[period];
    }
    #endregion

    #region ICloneable Members
    /// <summary>
    /// The explicit interface implementation forwards to the typed deep Clone.
    /// </summary>
    object ICloneable.Clone() {
        return Clone();
    }
    #endregion

    #region Public types
    /// <summary>
    /// The values double as array indices into _biomass and the per-unit arrays. Adding a member
    /// changes BiomassTypeLength and so the number of PredictionUnitBiomass.Values entries that
    /// getBiomass reads.
    /// </summary>
    public enum BiomassType
    {
        Stem = 0,
        Branch = 1,
        DeadBranch = 2,
        Needle = 3,
        Bark = 4,
        StumpAndRoot5mm = 5,
        Root2to5mm = 6,
        Total = 7
    }
    #endregion
}
