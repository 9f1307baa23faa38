/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Holds one result's biomass figures, keyed by the long ResultGuid that the other result rows here
/// also carry. The table is BiomassData by the suffix rule, lower-cased on PostgreSQL. Every member
/// but ResultGuid ends in Before and is a nullable float, so an unset figure is stored as NULL
/// rather than zero. The columns come in component groups: bark, branch, dead branch, needle,
/// medium root, root, stem and total mass. Each group has one column for each of ten species and an
/// all-species or total column.
/// </summary>
public class BiomassDataEntity
{
    /// <summary>
    /// The above-ground and below-ground totals stand outside the species groups, and the entity
    /// holds no relation between them and the component columns; each is written and read on its
    /// own.
    /// </summary>
    public float? AboveGroundMassTotalBefore { get; set; }
    /// <summary>
    /// Each group's all-species column is a stored value, not computed from the species columns. A
    /// row with 1.5 in BarkmassPineBefore and 2.0 in BarkmassSpruceBefore keeps whatever
    /// all-species figure was set.
    /// </summary>
    public float? BarkBiomassAllSpeciesBefore { get; set; }
    public float? BarkmassAspenBefore { get; set; }
    public float? BarkmassBeechBefore { get; set; }
    public float? BarkmassBirchBefore { get; set; }
    public float? BarkmassContortaBefore { get; set; }
    public float? BarkmassLarchBefore { get; set; }
    public float? BarkmassOakBefore { get; set; }
    public float? BarkmassOtherBroadleafBefore { get; set; }
    public float? BarkmassPineBefore { get; set; }
    public float? BarkmassSouthernBroadleafBefore { get; set; }
    public float? BarkmassSpruceBefore { get; set; }
    /// <summary>
    /// Single-precision floats keep about seven significant digits, so a mass of 123456.78 comes
    /// back as 123456.8.
    /// </summary>
    public float? BelowGroundMassTotalBefore { get; set; }
    public float? BranchBiomassAllSpeciesBefore { get; set; }
    public float? BranchmassAspenBefore { get; set; }
    public float? BranchmassBeechBefore { get; set; }
    public float? BranchmassBirchBefore { get; set; }
    public float? BranchmassContortaBefore { get; set; }
    public float? BranchmassLarchBefore { get; set; }
    public float? BranchmassOakBefore { get; set; }
    public float? BranchmassOtherBroadleafBefore { get; set; }
    public float? BranchmassPineBefore { get; set; }
    public float? BranchmassSouthernBroadleafBefore { get; set; }
    public float? BranchmassSpruceBefore { get; set; }
    public float? DeadBranchBiomassAllSpeciesBefore { get; set; }
    public float? DeadBranchmassAspenBefore { get; set; }
    public float? DeadBranchmassBeechBefore { get; set; }
    public float? DeadBranchmassBirchBefore { get; set; }
    public float? DeadBranchmassContortaBefore { get; set; }
    public float? DeadBranchmassLarchBefore { get; set; }
    public float? DeadBranchmassOakBefore { get; set; }
    public float? DeadBranchmassOtherBroadleafBefore { get; set; }
    public float? DeadBranchmassPineBefore { get; set; }
    public float? DeadBranchmassSouthernBroadleafBefore { get; set; }
    public float? DeadBranchmassSpruceBefore { get; set; }
    public float? MediumRootBiomassAllSpeciesBefore { get; set; }
    public float? NeedleBiomassAllSpeciesBefore { get; set; }
    public float? NeedlemassAspenBefore { get; set; }
    public float? NeedlemassBeechBefore { get; set; }
    public float? NeedlemassBirchBefore { get; set; }
    public float? NeedlemassContortaBefore { get; set; }
    public float? NeedlemassLarchBefore { get; set; }
    public float? NeedlemassOakBefore { get; set; }
    public float? NeedlemassOtherBroadleafBefore { get; set; }
    public float? NeedlemassPineBefore { get; set; }
    public float? NeedlemassSouthernBroadleafBefore { get; set; }
    public float? NeedlemassSpruceBefore { get; set; }
    /// <summary>
    /// ResultGuid is a long despite its name. It is matched as a 64-bit integer against the
    /// ResultGuid of DamageRiskDataEntity, GrowthDataEntity and the other result rows, not against
    /// the Guid keys of the forest database.
    /// </summary>
    public long ResultGuid { get; set; }
    /// <summary>
    /// Root figures come in two species groups, Rootmass and RootMediummass. Their all-species
    /// columns are named StumpAndRootBiomassAllSpeciesBefore and MediumRootBiomassAllSpeciesBefore,
    /// so a search by either prefix misses them.
    /// </summary>
    public float? RootmassAspenBefore { get; set; }
    public float? RootmassBeechBefore { get; set; }
    public float? RootmassBirchBefore { get; set; }
    public float? RootmassContortaBefore { get; set; }
    public float? RootmassLarchBefore { get; set; }
    public float? RootmassOakBefore { get; set; }
    public float? RootmassOtherBroadleafBefore { get; set; }
    public float? RootmassPineBefore { get; set; }
    public float? RootmassSouthernBroadleafBefore { get; set; }
    public float? RootmassSpruceBefore { get; set; }
    public float? RootMediummassAspenBefore { get; set; }
    public float? RootMediummassBeechBefore { get; set; }
    public float? RootMediummassBirchBefore { get; set; }
    public float? RootMediummassContortaBefore { get; set; }
    public float? RootMediummassLarchBefore { get; set; }
    public float? RootMediummassOakBefore { get; set; }
    public float? RootMediummassOtherBroadleafBefore { get; set; }
    public float? RootMediummassPineBefore { get; set; }
    public float? RootMediummassSouthernBroadleafBefore { get; set; }
    public float? RootMediummassSpruceBefore { get; set; }
    public float? StemBiomassAllSpeciesBefore { get; set; }
    public float? StemmassAspenBefore { get; set; }
    public float? StemmassBeechBefore { get; set; }
    public float? StemmassBirchBefore { get; set; }
    public float? StemmassContortaBefore { get; set; }
    public float? StemmassLarchBefore { get; set; }
    public float? StemmassOakBefore { get; set; }
    public float? StemmassOtherBroadleafBefore { get; set; }
    public float? StemmassPineBefore { get; set; }
    public float? StemmassSouthernBroadleafBefore { get; set; }
    public float? StemmassSpruceBefore { get; set; }
    public float? StumpAndRootBiomassAllSpeciesBefore { get; set; }
    /// <summary>
    /// The TotalMass species columns share the same ten-species order as every other group, with
    /// TotalMassTotalBefore as their all-species figure.
    /// </summary>
    public float? TotalMassAspenBefore { get; set; }
    public float? TotalMassBeechBefore { get; set; }
    public float? TotalMassBirchBefore { get; set; }
    public float? TotalMassContortaBefore { get; set; }
    public float? TotalMassLarchBefore { get; set; }
    public float? TotalMassOakBefore { get; set; }
    public float? TotalMassOtherBroadleafBefore { get; set; }
    public float? TotalMassPineBefore { get; set; }
    public float? TotalMassSouthernBroadleafBefore { get; set; }
    public float? TotalMassSpruceBefore { get; set; }
    public float? TotalMassTotalBefore { get; set; }
    /// <summary>
    /// WoodDensityTreesBefore is the one figure here split neither by species nor by component.
    /// </summary>
    public float? WoodDensityTreesBefore { get; set; }
}
