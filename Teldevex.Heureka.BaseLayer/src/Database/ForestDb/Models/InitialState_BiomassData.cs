/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Holds one biomass row: ten non-nullable double totals, eight groups of eleven nullable
/// per-species doubles that share the suffixes Aspen to Unknown, and the nullable WoodDensityTrees.
/// Nothing in the class computes a total or checks it against its species values, so any agreement
/// between them rests on the code that fills the row.
/// </summary>
public class InitialState_BiomassData
{
    /// <summary>
    /// Non-nullable, so a newly created object holds 0 here until it is set, and that reads the
    /// same as a real zero; this holds for every AllSpecies and Total property in the class.
    /// </summary>
    public double AboveGroundMassTotal { get; set; }
    public double BarkBiomassAllSpecies { get; set; }
    /// <summary>
    /// Per-species values are nullable, so null marks a species without a value, which is not the
    /// same as 0. In C#, adding nullables carries the null through: Barkmass_Pine 2.0 plus
    /// Barkmass_Spruce null gives null, while Enumerable.Sum over the eleven values skips nulls and
    /// gives 2.0.
    /// </summary>
    public double? Barkmass_Aspen { get; set; }
    public double? Barkmass_Beech { get; set; }
    public double? Barkmass_Birch { get; set; }
    public double? Barkmass_Contorta { get; set; }
    public double? Barkmass_Larch { get; set; }
    public double? Barkmass_Oak { get; set; }
    public double? Barkmass_OtherBroadleaf { get; set; }
    public double? Barkmass_Pine { get; set; }
    public double? Barkmass_SouthernBroadleaf { get; set; }
    public double? Barkmass_Spruce { get; set; }
    public double? Barkmass_Unknown { get; set; }
    /// <summary>
    /// Below-ground total is stored on its own beside StumpAndRootBiomassAllSpecies and
    /// MediumRootBiomassAllSpecies; the class derives none of them from the others.
    /// </summary>
    public double BelowGroundMassTotal { get; set; }
    public double BranchBiomassAllSpecies { get; set; }
    public double? Branchmass_Aspen { get; set; }
    public double? Branchmass_Beech { get; set; }
    public double? Branchmass_Birch { get; set; }
    public double? Branchmass_Contorta { get; set; }
    public double? Branchmass_Larch { get; set; }
    public double? Branchmass_Oak { get; set; }
    public double? Branchmass_OtherBroadleaf { get; set; }
    public double? Branchmass_Pine { get; set; }
    public double? Branchmass_SouthernBroadleaf { get; set; }
    public double? Branchmass_Spruce { get; set; }
    public double? Branchmass_Unknown { get; set; }
    /// <summary>
    /// Dead branches have their own total and their own species group, apart from the Branchmass
    /// values above.
    /// </summary>
    public double DeadBranchBiomassAllSpecies { get; set; }
    public double? DeadBranchmass_Aspen { get; set; }
    public double? DeadBranchmass_Beech { get; set; }
    public double? DeadBranchmass_Birch { get; set; }
    public double? DeadBranchmass_Contorta { get; set; }
    public double? DeadBranchmass_Larch { get; set; }
    public double? DeadBranchmass_Oak { get; set; }
    public double? DeadBranchmass_OtherBroadleaf { get; set; }
    public double? DeadBranchmass_Pine { get; set; }
    public double? DeadBranchmass_SouthernBroadleaf { get; set; }
    public double? DeadBranchmass_Spruce { get; set; }
    public double? DeadBranchmass_Unknown { get; set; }
    /// <summary>
    /// This total and StumpAndRootBiomassAllSpecies are the root-side totals; no property named
    /// RootBiomassAllSpecies exists to match the Rootmass_ group.
    /// </summary>
    public double MediumRootBiomassAllSpecies { get; set; }
    public double NeedleBiomassAllSpecies { get; set; }
    public double? Needlemass_Aspen { get; set; }
    public double? Needlemass_Beech { get; set; }
    public double? Needlemass_Birch { get; set; }
    public double? Needlemass_Contorta { get; set; }
    public double? Needlemass_Larch { get; set; }
    public double? Needlemass_Oak { get; set; }
    public double? Needlemass_OtherBroadleaf { get; set; }
    public double? Needlemass_Pine { get; set; }
    public double? Needlemass_SouthernBroadleaf { get; set; }
    public double? Needlemass_Spruce { get; set; }
    public double? Needlemass_Unknown { get; set; }
    /// <summary>
    /// The Rootmass_ and RootMediummass_ groups follow the same eleven-suffix pattern, and null and
    /// 0 mean different things in them.
    /// </summary>
    public double? Rootmass_Aspen { get; set; }
    public double? Rootmass_Beech { get; set; }
    public double? Rootmass_Birch { get; set; }
    public double? Rootmass_Contorta { get; set; }
    public double? Rootmass_Larch { get; set; }
    public double? Rootmass_Oak { get; set; }
    public double? Rootmass_OtherBroadleaf { get; set; }
    public double? Rootmass_Pine { get; set; }
    public double? Rootmass_SouthernBroadleaf { get; set; }
    public double? Rootmass_Spruce { get; set; }
    public double? Rootmass_Unknown { get; set; }
    public double? RootMediummass_Aspen { get; set; }
    public double? RootMediummass_Beech { get; set; }
    public double? RootMediummass_Birch { get; set; }
    public double? RootMediummass_Contorta { get; set; }
    public double? RootMediummass_Larch { get; set; }
    public double? RootMediummass_Oak { get; set; }
    public double? RootMediummass_OtherBroadleaf { get; set; }
    public double? RootMediummass_Pine { get; set; }
    public double? RootMediummass_SouthernBroadleaf { get; set; }
    public double? RootMediummass_Spruce { get; set; }
    public double? RootMediummass_Unknown { get; set; }
    /// <summary>
    /// Stem totals and species values follow the same pairing as bark, branch and needle: a
    /// non-nullable total followed by eleven nullable parts.
    /// </summary>
    public double StemBiomassAllSpecies { get; set; }
    public double? Stemmass_Aspen { get; set; }
    public double? Stemmass_Beech { get; set; }
    public double? Stemmass_Birch { get; set; }
    public double? Stemmass_Contorta { get; set; }
    public double? Stemmass_Larch { get; set; }
    public double? Stemmass_Oak { get; set; }
    public double? Stemmass_OtherBroadleaf { get; set; }
    public double? Stemmass_Pine { get; set; }
    public double? Stemmass_SouthernBroadleaf { get; set; }
    public double? Stemmass_Spruce { get; set; }
    public double? Stemmass_Unknown { get; set; }
    public double StumpAndRootBiomassAllSpecies { get; set; }
    /// <summary>
    /// Per-species totals are stored alongside the component groups, not computed from them.
    /// </summary>
    public double? TotalMass_Aspen { get; set; }
    public double? TotalMass_Beech { get; set; }
    public double? TotalMass_Birch { get; set; }
    public double? TotalMass_Contorta { get; set; }
    public double? TotalMass_Larch { get; set; }
    public double? TotalMass_Oak { get; set; }
    public double? TotalMass_OtherBroadleaf { get; set; }
    public double? TotalMass_Pine { get; set; }
    public double? TotalMass_SouthernBroadleaf { get; set; }
    public double? TotalMass_Spruce { get; set; }
    public double? TotalMass_Unknown { get; set; }
    /// <summary>
    /// Overall total is stored, not derived from AboveGroundMassTotal and BelowGroundMassTotal in
    /// this class.
    /// </summary>
    public double TotalMassTotal { get; set; }
    /// <summary>
    /// Only value outside the species groups that is nullable; it has no per-species split.
    /// </summary>
    public double? WoodDensityTrees { get; set; }
    /// <summary>
    /// Links the row to its treatment unit; every InitialState_ class here carries a Guid property
    /// of this name.
    /// </summary>
    public Guid TreatmentUnitGuid { get; set; }
}
