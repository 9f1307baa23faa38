/*
 * Fills a BiomassData object from a biomass result row read from the result database. The single
 * Configure method gives a PropertyMapBuilder ninety-one pairings. Each pairing names a
 * BiomassData target and a lambda over BiomassDataEntity that supplies its value. Stand-wide
 * figures go through Property, while per-species figures go through SpeciesProperty with a
 * SpeciesGroupCode key, so one domain member such as Stemmass collects ten pairings, one per
 * group. Every source column is a Before column, every value passes through ToNullableDouble, and
 * no pairing reads the result of another.
 */
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
    /// <summary>
    /// Implementing IEntityMap with BiomassData first and BiomassDataEntity second fixes the
    /// generic arguments of the builder that Configure receives. Every lambda below is therefore
    /// checked against those two types, so renaming an entity column breaks compilation here rather
    /// than failing later.
    /// </summary>
    internal class BiomassDataResultEntityMap : IEntityMap<BiomassData, BiomassDataEntity>
    {
        /// <summary>
        /// Configure only registers pairings on map: it reads no entity, invokes none of the
        /// lambdas and returns nothing. Editing a pairing changes only what the builder is given
        /// for that target.
        /// </summary>
        public void Configure(PropertyMapBuilder<BiomassData, BiomassDataEntity> map)
        {

            // These stand-wide figures map one column to one domain member through Property, with
            // no species key. Each source is the Before column, for example
            // StemBiomassAllSpeciesBefore feeds StemBiomassAllSpecies. No pairing in this file
            // reads a column without that suffix, so a target that needs a different source needs
            // its own lambda changed.
            map.Property(d => d.StemBiomassAllSpecies, e => e.StemBiomassAllSpeciesBefore.ToNullableDouble());
            map.Property(d => d.BranchBiomassAllSpecies, e => e.BranchBiomassAllSpeciesBefore.ToNullableDouble());
            map.Property(d => d.DeadBranchBiomassAllSpecies, e => e.DeadBranchBiomassAllSpeciesBefore.ToNullableDouble());
            map.Property(d => d.BarkBiomassAllSpecies, e => e.BarkBiomassAllSpeciesBefore.ToNullableDouble());
            map.Property(d => d.NeedleBiomassAllSpecies, e => e.NeedleBiomassAllSpeciesBefore.ToNullableDouble());
            map.Property(d => d.StumpAndRootBiomassAllSpecies, e => e.StumpAndRootBiomassAllSpeciesBefore.ToNullableDouble());
            map.Property(d => d.MediumRootBiomassAllSpecies, e => e.MediumRootBiomassAllSpeciesBefore.ToNullableDouble());
            // TotalMassTotal, AboveGroundMassTotal and BelowGroundMassTotal are each read from
            // their own column. Nothing in this mapping adds the per-part values to produce them,
            // so they hold exactly what the stored row holds.
            map.Property(d => d.TotalMassTotal, e => e.TotalMassTotalBefore.ToNullableDouble());
            map.Property(d => d.AboveGroundMassTotal, e => e.AboveGroundMassTotalBefore.ToNullableDouble());
            map.Property(d => d.BelowGroundMassTotal, e => e.BelowGroundMassTotalBefore.ToNullableDouble());

            // SpeciesProperty takes the domain member, a SpeciesGroupCode and the source lambda,
            // so Stemmass receives ten separate pairings. For example, StemmassPineBefore is
            // registered under Pine and StemmassLarchBefore under Larch. The column name and the
            // code must agree on each line: pairing StemmassOakBefore with Beech would still
            // compile but would file oak values under beech.
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.Pine, e => e.StemmassPineBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.Spruce, e => e.StemmassSpruceBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.Birch, e => e.StemmassBirchBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.Aspen, e => e.StemmassAspenBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.Oak, e => e.StemmassOakBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.Beech, e => e.StemmassBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.SouthernBroadleaf, e => e.StemmassSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.Contorta, e => e.StemmassContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.OtherBroadleaf, e => e.StemmassOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Stemmass, SpeciesGroupCode.Larch, e => e.StemmassLarchBefore.ToNullableDouble());

            // Every species block lists the groups in the same order, Pine through Larch, so a
            // missing or swapped line shows up when blocks are compared side by side. Adding a
            // species group means one new line in each of the eight species blocks, which is eight
            // new pairings.
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.Pine, e => e.BranchmassPineBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.Spruce, e => e.BranchmassSpruceBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.Birch, e => e.BranchmassBirchBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.Aspen, e => e.BranchmassAspenBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.Oak, e => e.BranchmassOakBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.Beech, e => e.BranchmassBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.SouthernBroadleaf, e => e.BranchmassSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.Contorta, e => e.BranchmassContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.OtherBroadleaf, e => e.BranchmassOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Branchmass, SpeciesGroupCode.Larch, e => e.BranchmassLarchBefore.ToNullableDouble());

            // DeadBranchmass has the same shape as Branchmass: one column per group, built from
            // the DeadBranchmass prefix, the group name and the Before suffix.
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.Pine, e => e.DeadBranchmassPineBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.Spruce, e => e.DeadBranchmassSpruceBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.Birch, e => e.DeadBranchmassBirchBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.Aspen, e => e.DeadBranchmassAspenBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.Oak, e => e.DeadBranchmassOakBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.Beech, e => e.DeadBranchmassBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.SouthernBroadleaf, e => e.DeadBranchmassSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.Contorta, e => e.DeadBranchmassContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.OtherBroadleaf, e => e.DeadBranchmassOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.DeadBranchmass, SpeciesGroupCode.Larch, e => e.DeadBranchmassLarchBefore.ToNullableDouble());

            // Needlemass is registered for all ten groups, including broadleaf groups such as
            // Birch and Oak. A pairing therefore exists for every code, whatever value the stored
            // column holds for that group.
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.Pine, e => e.NeedlemassPineBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.Spruce, e => e.NeedlemassSpruceBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.Birch, e => e.NeedlemassBirchBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.Aspen, e => e.NeedlemassAspenBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.Oak, e => e.NeedlemassOakBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.Beech, e => e.NeedlemassBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.SouthernBroadleaf, e => e.NeedlemassSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.Contorta, e => e.NeedlemassContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.OtherBroadleaf, e => e.NeedlemassOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Needlemass, SpeciesGroupCode.Larch, e => e.NeedlemassLarchBefore.ToNullableDouble());

            // Barkmass repeats the same ten-line pattern, with a Barkmass column per group.
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.Pine, e => e.BarkmassPineBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.Spruce, e => e.BarkmassSpruceBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.Birch, e => e.BarkmassBirchBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.Aspen, e => e.BarkmassAspenBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.Oak, e => e.BarkmassOakBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.Beech, e => e.BarkmassBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.SouthernBroadleaf, e => e.BarkmassSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.Contorta, e => e.BarkmassContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.OtherBroadleaf, e => e.BarkmassOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Barkmass, SpeciesGroupCode.Larch, e => e.BarkmassLarchBefore.ToNullableDouble());

            // Rootmass and RootMediummass are separate domain members fed by separate columns.
            // This mapping never folds one into the other or adds them together.
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.Pine, e => e.RootmassPineBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.Spruce, e => e.RootmassSpruceBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.Birch, e => e.RootmassBirchBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.Aspen, e => e.RootmassAspenBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.Oak, e => e.RootmassOakBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.Beech, e => e.RootmassBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.SouthernBroadleaf, e => e.RootmassSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.Contorta, e => e.RootmassContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.OtherBroadleaf, e => e.RootmassOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Rootmass, SpeciesGroupCode.Larch, e => e.RootmassLarchBefore.ToNullableDouble());

            // RootMediummass reads the RootMediummass columns, not the Rootmass columns above.
            // Copying a line between these two blocks without renaming both the member and the
            // column would still compile but would mix the two root figures.
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.Pine, e => e.RootMediummassPineBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.Spruce, e => e.RootMediummassSpruceBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.Birch, e => e.RootMediummassBirchBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.Aspen, e => e.RootMediummassAspenBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.Oak, e => e.RootMediummassOakBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.Beech, e => e.RootMediummassBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.SouthernBroadleaf, e => e.RootMediummassSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.Contorta, e => e.RootMediummassContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.OtherBroadleaf, e => e.RootMediummassOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.RootMediummass, SpeciesGroupCode.Larch, e => e.RootMediummassLarchBefore.ToNullableDouble());

            // Per-species TotalMass is read from its own columns, not summed from the stem,
            // branch, needle, bark and root pairings above. With eight species blocks of ten
            // lines, the species pairings number 80; adding the ten stand-wide pairings and the
            // wood density pairing gives 91.
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.Pine, e => e.TotalMassPineBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.Spruce, e => e.TotalMassSpruceBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.Birch, e => e.TotalMassBirchBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.Aspen, e => e.TotalMassAspenBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.Oak, e => e.TotalMassOakBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.Beech, e => e.TotalMassBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.SouthernBroadleaf, e => e.TotalMassSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.Contorta, e => e.TotalMassContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.OtherBroadleaf, e => e.TotalMassOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.TotalMass, SpeciesGroupCode.Larch, e => e.TotalMassLarchBefore.ToNullableDouble());

            // WoodDensityTrees is the only pairing after the species blocks. Like the stand-wide
            // figures, it uses Property with no species key, so it supplies one value for the
            // whole row.
            map.Property(d => d.WoodDensityTrees, e => e.WoodDensityTreesBefore.ToNullableDouble());
        }
    }
}
