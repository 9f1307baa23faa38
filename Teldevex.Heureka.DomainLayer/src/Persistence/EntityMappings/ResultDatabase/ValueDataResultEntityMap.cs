/*
 * Declares, in one Configure pass, how each member of a ValueData record pairs with a column of a
 * ValueDataEntity row. Members holding a single figure are paired through Property, with a
 * ValueData selector first and an entity expression second. Members holding one figure per species
 * group are paired through SpeciesProperty once per group, each time with the column carrying that
 * group's suffix. Every entity expression except the one for RowNo ends in ToNullableDouble. All
 * pairings go into the builder passed in, so the class keeps no state of its own and computes
 * nothing.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ValueModel;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase;

/// <summary>
/// The generic arguments fix the direction of every lambda below: the first selector always names a
/// ValueData member, and the last expression always reads a ValueDataEntity column. Being internal,
/// the map can be reached only from inside its own assembly.
/// </summary>
internal class ValueDataResultEntityMap : IEntityMap<ValueData, ValueDataEntity>
{
    /// <summary>
    /// The method only adds pairings and ignores anything the builder calls return: 35 through
    /// Property and 120 through SpeciesProperty, 155 in all. A column left out here has no pairing
    /// with any ValueData member.
    /// </summary>
    public void Configure(PropertyMapBuilder<ValueData, ValueDataEntity> map)
    {
        // RowNo is the only pairing with no conversion step, so the entity value is handed over as
        // it stands rather than through ToNullableDouble.
        map.Property(d => d.RowNo, e => e.RowNo);
        // From here on every entity expression ends in ToNullableDouble, so the domain member gets
        // what that extension returns for the stored column rather than the raw column value. A
        // numeric column added later should follow the same pattern to match its neighbours.
        map.Property(d => d.Net, e => e.Net.ToNullableDouble());
        // Value and each revenue item below come from their own columns; nothing in this map adds
        // the parts into Value or Net.
        map.Property(d => d.Value, e => e.Value.ToNullableDouble());
        map.Property(d => d.TimberValue, e => e.TimberValue.ToNullableDouble());
        map.Property(d => d.PulpValue, e => e.PulpValue.ToNullableDouble());
        map.Property(d => d.LogCullValue, e => e.LogCullValue.ToNullableDouble());
        map.Property(d => d.FuelwoodRevenue, e => e.FuelwoodRevenue.ToNullableDouble());
        map.Property(d => d.HarvestResidueValue, e => e.HarvestResidueValue.ToNullableDouble());
        map.Property(d => d.StumpRevenue, e => e.StumpRevenue.ToNullableDouble());
        // Cost and the separate cost members after it are each read from their own column. Cost is
        // not derived here from HarvesterCost, ForwarderCost and the rest, so any agreement
        // between them depends on whatever wrote the row.
        map.Property(d => d.Cost, e => e.Cost.ToNullableDouble());
        map.Property(d => d.HarvesterCost, e => e.HarvesterCost.ToNullableDouble());
        map.Property(d => d.ForwarderCost, e => e.ForwarderCost.ToNullableDouble());
        map.Property(d => d.UnderStoreyCleaningCost, e => e.UnderStoreyCleaningCost.ToNullableDouble());
        map.Property(d => d.HarvestResidueExtractionCost, e => e.HarvestResidueExtractionCost.ToNullableDouble());
        map.Property(d => d.StumpHarvestCost, e => e.StumpHarvestCost.ToNullableDouble());
        map.Property(d => d.AvoidSoilDamageCost, e => e.AvoidSoilDamageCost.ToNullableDouble());
        // StemsCutPulpAndTimber gets the same ToNullableDouble conversion as the money and volume
        // members around it; the map has no integer-specific handling.
        map.Property(d => d.StemsCutPulpAndTimber, e => e.StemsCutPulpAndTimber.ToNullableDouble());
        map.Property(d => d.HarvestVolumeM3FubTotal, e => e.HarvestVolumeM3FubTotal.ToNullableDouble());
        // TimberVolumeTotal has its own column and is paired apart from the ten per-species
        // TimberVolume pairings that follow. The total is never recomputed from them, so if a
        // row's species columns and total disagree, both pass through as stored apart from the
        // conversion.
        map.Property(d => d.TimberVolumeTotal, e => e.TimberVolumeTotal.ToNullableDouble());
        // SpeciesProperty receives the same domain member, TimberVolume, ten times, each with a
        // different SpeciesGroupCode and the column carrying that group's suffix. For example, the
        // Spruce call pairs TimberVolume under SpeciesGroupCode.Spruce with TimberVolume_Spruce.
        // The domain side is keyed by species group, while the row keeps one flat column per
        // group.
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.Pine, e => e.TimberVolume_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.Spruce, e => e.TimberVolume_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.Birch, e => e.TimberVolume_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.Aspen, e => e.TimberVolume_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.Oak, e => e.TimberVolume_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.Beech, e => e.TimberVolume_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.SouthernBroadleaf,
            e => e.TimberVolume_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.Contorta, e => e.TimberVolume_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.OtherBroadleaf,
            e => e.TimberVolume_OtherBroadleaf.ToNullableDouble());
        // Larch closes every per-species block in this method, and each block lists the same ten
        // groups in the same order: Pine, Spruce, Birch, Aspen, Oak, Beech, SouthernBroadleaf,
        // Contorta, OtherBroadleaf, Larch. A new SpeciesGroupCode therefore needs one more call in
        // each of the twelve blocks, each with a matching suffixed column on the entity.
        map.SpeciesProperty(d => d.TimberVolume, SpeciesGroupCode.Larch, e => e.TimberVolume_Larch.ToNullableDouble());
        // Pulp follows the timber layout: one scalar total first, then ten species pairings on
        // PulpVolume, with no summing in between.
        map.Property(d => d.PulpVolumeTotal, e => e.PulpVolumeTotal.ToNullableDouble());
        // Each pulp call mirrors the timber call for the same group and changes only the selector
        // and the column prefix. A copied line where just one of the two is changed would pair
        // pulp data with a timber column, or the reverse, without any compile error, because both
        // sides are nullable doubles after the conversion.
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.Pine, e => e.PulpVolume_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.Spruce, e => e.PulpVolume_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.Birch, e => e.PulpVolume_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.Aspen, e => e.PulpVolume_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.Oak, e => e.PulpVolume_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.Beech, e => e.PulpVolume_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.SouthernBroadleaf,
            e => e.PulpVolume_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.Contorta, e => e.PulpVolume_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.OtherBroadleaf,
            e => e.PulpVolume_OtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.PulpVolume, SpeciesGroupCode.Larch, e => e.PulpVolume_Larch.ToNullableDouble());
        // Unlike timber and pulp, log cull and fuelwood volumes are mapped only as totals; this
        // map registers no species breakdown for them.
        map.Property(d => d.LogCullVolumeTotal, e => e.LogCullVolumeTotal.ToNullableDouble());
        map.Property(d => d.FuelWoodVolumeTotal, e => e.FuelWoodVolumeTotal.ToNullableDouble());
        // MeanTreeVolumeHarvestedM3fub ends in lower-case fub, while HarvestVolumeM3FubTotal above
        // uses upper-case Fub. C# member names are case-sensitive, so selectors and columns must
        // be copied exactly as declared.
        map.Property(d => d.MeanTreeVolumeHarvestedM3fub, e => e.MeanTreeVolumeHarvestedM3fub.ToNullableDouble());
        // AllBiomassExtracted and AboveGroundBiomassExtractedTotal are separate columns mapped one
        // to one. Neither is derived from the other or from the residue figures below.
        map.Property(d => d.AllBiomassExtracted, e => e.AllBiomassExtracted.ToNullableDouble());
        map.Property(d => d.AboveGroundBiomassExtractedTotal, e => e.AboveGroundBiomassExtractedTotal.ToNullableDouble());
        // Each AllSpecies member pairs with a single column. Its species breakdown is registered
        // later through SpeciesProperty, and this map never checks that the breakdown adds up to
        // the AllSpecies value.
        map.Property(d => d.AvailableHarvestResiduesAllSpecies, e => e.AvailableHarvestResiduesAllSpecies.ToNullableDouble());
        map.Property(d => d.AvailableTreeTopsAllSpecies, e => e.AvailableTreeTopsAllSpecies.ToNullableDouble());
        map.Property(d => d.AvailableBranchesDeadAndLivingAllSpecies,
            e => e.AvailableBranchesDeadAndLivingAllSpecies.ToNullableDouble());
        map.Property(d => d.AvailableFoliageAllSpecies, e => e.AvailableFoliageAllSpecies.ToNullableDouble());
        map.Property(d => d.AvailableStumpsAndRootsPlus5AllSpecies,
            e => e.AvailableStumpsAndRootsPlus5AllSpecies.ToNullableDouble());
        // The extracted members match the available ones above, in the same order, except for
        // spelling: the residue member is ExtractedHarvestedResiduesAllSpecies on both sides,
        // against AvailableHarvestResiduesAllSpecies. A text search for one spelling will not find
        // the other.
        map.Property(d => d.ExtractedHarvestedResiduesAllSpecies, e => e.ExtractedHarvestedResiduesAllSpecies.ToNullableDouble());
        map.Property(d => d.ExtractedTreeTopsAllSpecies, e => e.ExtractedTreeTopsAllSpecies.ToNullableDouble());
        map.Property(d => d.ExtractedBranchesDeadAndLivingAllSpecies,
            e => e.ExtractedBranchesDeadAndLivingAllSpecies.ToNullableDouble());
        map.Property(d => d.ExtractedFoliageAllSpecies, e => e.ExtractedFoliageAllSpecies.ToNullableDouble());
        map.Property(d => d.ExtractedStumpsAndRootsPlus5AllSpecies,
            e => e.ExtractedStumpsAndRootsPlus5AllSpecies.ToNullableDouble());

        // Each per-species pairing from here on spans two lines, domain member and group first,
        // column second. The column name is the member name, an underscore and the group name. For
        // example, AvailableHarvestResiduesPerSpecies under SpeciesGroupCode.Pine reads
        // AvailableHarvestResiduesPerSpecies_Pine.
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.Pine,
            e => e.AvailableHarvestResiduesPerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.Spruce,
            e => e.AvailableHarvestResiduesPerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.Birch,
            e => e.AvailableHarvestResiduesPerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.Aspen,
            e => e.AvailableHarvestResiduesPerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.Oak,
            e => e.AvailableHarvestResiduesPerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.Beech,
            e => e.AvailableHarvestResiduesPerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.AvailableHarvestResiduesPerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.Contorta,
            e => e.AvailableHarvestResiduesPerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.AvailableHarvestResiduesPerSpecies_OtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableHarvestResiduesPerSpecies, SpeciesGroupCode.Larch,
            e => e.AvailableHarvestResiduesPerSpecies_Larch.ToNullableDouble());
        // Tree-top availability repeats the ten-group pattern. Each group appears exactly once, so
        // AvailableTreeTopsPerSpecies ends up with one pairing per SpeciesGroupCode listed here,
        // matching the single AvailableTreeTopsAllSpecies column mapped earlier.
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.Pine,
            e => e.AvailableTreeTopsPerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.Spruce,
            e => e.AvailableTreeTopsPerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.Birch,
            e => e.AvailableTreeTopsPerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.Aspen,
            e => e.AvailableTreeTopsPerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.Oak,
            e => e.AvailableTreeTopsPerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.Beech,
            e => e.AvailableTreeTopsPerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.AvailableTreeTopsPerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.Contorta,
            e => e.AvailableTreeTopsPerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.AvailableTreeTopsPerSpecies_OtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableTreeTopsPerSpecies, SpeciesGroupCode.Larch,
            e => e.AvailableTreeTopsPerSpecies_Larch.ToNullableDouble());
        // Branch availability has one member and one column per group, matching
        // AvailableBranchesDeadAndLivingAllSpecies above. Only the selector and the column prefix
        // differ from the tree-top block, so the two blocks stay aligned line for line.
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Pine,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Spruce,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Birch,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Aspen,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Oak,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Beech,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Contorta,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_OtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Larch,
            e => e.AvailableBranchesDeadAndLivingPerSpecies_Larch.ToNullableDouble());
        // Foliage availability is the fourth of the five available blocks and corresponds to
        // AvailableFoliageAllSpecies. As elsewhere, the per-species values and that total are read
        // from separate columns and never reconciled here.
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.Pine,
            e => e.AvailableFoliagePerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.Spruce,
            e => e.AvailableFoliagePerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.Birch,
            e => e.AvailableFoliagePerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.Aspen,
            e => e.AvailableFoliagePerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.Oak,
            e => e.AvailableFoliagePerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.Beech,
            e => e.AvailableFoliagePerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.AvailableFoliagePerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.Contorta,
            e => e.AvailableFoliagePerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.AvailableFoliagePerSpecies_OtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableFoliagePerSpecies, SpeciesGroupCode.Larch,
            e => e.AvailableFoliagePerSpecies_Larch.ToNullableDouble());
        // The Plus5 part of the name appears identically in the AllSpecies member, in the
        // per-species member and in every column suffix below. Renaming it in one place breaks
        // only the pairing for that place.
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Pine,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Spruce,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Birch,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Aspen,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Oak,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Beech,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Contorta,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_OtherBroadleaf.ToNullableDouble());
        // This call ends the five available blocks, fifty pairings in all. The extracted blocks
        // that follow cover the same five categories in the same order, so each available block
        // has a counterpart of the same length below.
        map.SpeciesProperty(d => d.AvailableStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Larch,
            e => e.AvailableStumpsAndRootsPlus5PerSpecies_Larch.ToNullableDouble());

        // Extracted residues keep the Harvested spelling in the per-species member and in every
        // column, matching ExtractedHarvestedResiduesAllSpecies rather than the available
        // spelling. For example, ExtractedHarvestedResiduesPerSpecies under Pine reads
        // ExtractedHarvestedResiduesPerSpecies_Pine.
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.Pine,
            e => e.ExtractedHarvestedResiduesPerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.Spruce,
            e => e.ExtractedHarvestedResiduesPerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.Birch,
            e => e.ExtractedHarvestedResiduesPerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.Aspen,
            e => e.ExtractedHarvestedResiduesPerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.Oak,
            e => e.ExtractedHarvestedResiduesPerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.Beech,
            e => e.ExtractedHarvestedResiduesPerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.ExtractedHarvestedResiduesPerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.Contorta,
            e => e.ExtractedHarvestedResiduesPerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.ExtractedHarvestedResiduesPerSpecies_OtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedHarvestedResiduesPerSpecies, SpeciesGroupCode.Larch,
            e => e.ExtractedHarvestedResiduesPerSpecies_Larch.ToNullableDouble());
        // This block mirrors the available tree-top block call for call. The available and
        // extracted values for a group are separate columns that nothing here relates, so an
        // extracted figure larger than the available one for the same group passes through as
        // stored.
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.Pine,
            e => e.ExtractedTreeTopsPerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.Spruce,
            e => e.ExtractedTreeTopsPerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.Birch,
            e => e.ExtractedTreeTopsPerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.Aspen,
            e => e.ExtractedTreeTopsPerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.Oak,
            e => e.ExtractedTreeTopsPerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.Beech,
            e => e.ExtractedTreeTopsPerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.ExtractedTreeTopsPerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.Contorta,
            e => e.ExtractedTreeTopsPerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.ExtractedTreeTopsPerSpecies_OtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedTreeTopsPerSpecies, SpeciesGroupCode.Larch,
            e => e.ExtractedTreeTopsPerSpecies_Larch.ToNullableDouble());
        // Extracted branches pair with the same ten suffixes as the available branches. The domain
        // member differs only in its Extracted prefix, so the prefix is the first thing to check
        // when a value shows up under the wrong category.
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Pine,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Spruce,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Birch,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Aspen,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Oak,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Beech,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Contorta,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_OtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedBranchesDeadAndLivingPerSpecies, SpeciesGroupCode.Larch,
            e => e.ExtractedBranchesDeadAndLivingPerSpecies_Larch.ToNullableDouble());
        // Extracted foliage is the fourth extracted block and corresponds to
        // ExtractedFoliageAllSpecies. The per-species columns are read one by one, with no total
        // formed from them.
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.Pine,
            e => e.ExtractedFoliagePerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.Spruce,
            e => e.ExtractedFoliagePerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.Birch,
            e => e.ExtractedFoliagePerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.Aspen,
            e => e.ExtractedFoliagePerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.Oak,
            e => e.ExtractedFoliagePerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.Beech,
            e => e.ExtractedFoliagePerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.ExtractedFoliagePerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.Contorta,
            e => e.ExtractedFoliagePerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.ExtractedFoliagePerSpecies_OtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedFoliagePerSpecies, SpeciesGroupCode.Larch,
            e => e.ExtractedFoliagePerSpecies_Larch.ToNullableDouble());
        // The last of the twelve per-species blocks pairs the Plus5 stump and root member with its
        // ten suffixed columns. The name is kept exactly as in
        // ExtractedStumpsAndRootsPlus5AllSpecies above.
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Pine,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_Pine.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Spruce,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_Spruce.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Birch,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_Birch.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Aspen,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_Aspen.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Oak,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_Oak.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Beech,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_Beech.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.SouthernBroadleaf,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_SouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Contorta,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_Contorta.ToNullableDouble());
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.OtherBroadleaf,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_OtherBroadleaf.ToNullableDouble());
        // This call completes 120 species pairings: twelve members across ten groups. A member
        // given fewer than ten groups would leave the omitted group of that member with no column
        // pairing in this map.
        map.SpeciesProperty(d => d.ExtractedStumpsAndRootsPlus5PerSpecies, SpeciesGroupCode.Larch,
            e => e.ExtractedStumpsAndRootsPlus5PerSpecies_Larch.ToNullableDouble());
    }
}
