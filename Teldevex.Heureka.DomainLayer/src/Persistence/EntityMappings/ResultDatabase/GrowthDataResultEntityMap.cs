/*
 * Reads each growth figure on a GrowthData object from a GrowthDataEntity row, all declared in one
 * Configure call. Every rule pairs a selector for the target member with a lambda that reads one
 * entity column through ToNullableDouble, so every mapped value arrives as a nullable double. Four
 * increment measures share one layout: a Property rule for the total, then ten SpeciesProperty
 * rules that fill one per-species member under different SpeciesGroupCode keys. Three
 * single-valued figures come last. The rules are handed to the builder passed in, and the class
 * keeps no state of its own.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase;

/// <summary>
/// Represents a mapping between the <see cref="GrowthData"/> and <see cref="GrowthDataEntity"/>
/// </summary>
class GrowthDataResultEntityMap : IEntityMap<GrowthData, GrowthDataEntity>
{
    /// <inheritdoc/>
    public void Configure(PropertyMapBuilder<GrowthData, GrowthDataEntity> map)
    {
        // The total is read from its own column and is not summed from the species rules below, so
        // the stored total and the per-species values stay independent of each other.
        map.Property(d => d.MeanAnnualIncrementGrossTotal,
            e => e.MeanAnnualIncrementGrossTotal.ToNullableDouble());
        // SpeciesProperty addresses one entry of the per-species member, keyed by the group code.
        // The ten calls in this block therefore target the same member and differ only in code and
        // column. For example, this call sends MeanAnnualIncrementGrossPine to the Pine entry of
        // MeanAnnualIncrementGross, and the next sends the spruce column to the Spruce entry.
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.Pine,
                            e => e.MeanAnnualIncrementGrossPine.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.Spruce,
                            e => e.MeanAnnualIncrementGrossSpruce.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.Birch,
                            e => e.MeanAnnualIncrementGrossBirch.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.Aspen,
                            e => e.MeanAnnualIncrementGrossAspen.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.Oak,
                            e => e.MeanAnnualIncrementGrossOak.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.Beech,
                            e => e.MeanAnnualIncrementGrossBeech.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.SouthernBroadleaf,
                            e => e.MeanAnnualIncrementGrossSouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.Contorta,
                            e => e.MeanAnnualIncrementGrossContorta.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.OtherBroadleaf,
                            e => e.MeanAnnualIncrementGrossOtherBroadleaf.ToNullableDouble());
        // Larch closes the list of ten groups used in every per-species block. A group with no
        // SpeciesProperty call gets no value from this map, so adding a group means adding an
        // entity column and a matching call to each of the four blocks.
        map.SpeciesProperty(d => d.MeanAnnualIncrementGross,
                            SpeciesGroupCode.Larch,
                            e => e.MeanAnnualIncrementGrossLarch.ToNullableDouble());

        // The net figures repeat the gross layout with the Net columns. Gross and net are read
        // separately, and nothing here derives or checks one against the other.
        map.Property(d => d.MeanAnnualIncrementNetTotal,
            e => e.MeanAnnualIncrementNetTotal.ToNullableDouble());
        // The species order matches the gross block, Pine first. Keeping the blocks aligned lets a
        // missing or mismatched line stand out, because each group should appear once per block
        // with its code and column name agreeing.
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.Pine,
                            e => e.MeanAnnualIncrementNetPine.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.Spruce,
                            e => e.MeanAnnualIncrementNetSpruce.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.Birch,
                            e => e.MeanAnnualIncrementNetBirch.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.Aspen,
                            e => e.MeanAnnualIncrementNetAspen.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.Oak,
                            e => e.MeanAnnualIncrementNetOak.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.Beech,
                            e => e.MeanAnnualIncrementNetBeech.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.SouthernBroadleaf,
                            e => e.MeanAnnualIncrementNetSouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.Contorta,
                            e => e.MeanAnnualIncrementNetContorta.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.OtherBroadleaf,
                            e => e.MeanAnnualIncrementNetOtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.MeanAnnualIncrementNet,
                            SpeciesGroupCode.Larch,
                            e => e.MeanAnnualIncrementNetLarch.ToNullableDouble());

        // The annual increment differs from the mean annual figures only in its source columns and
        // target members. The total again comes from its own column.
        map.Property(d => d.AnnualIncrementGrossTotal,
            e => e.AnnualIncrementGrossTotal.ToNullableDouble());
        // Each selector must match its column family. A call that names AnnualIncrementGross but
        // reads a Net column would still compile, because both sides have the same type after
        // ToNullableDouble, and it would silently swap the values.
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.Pine,
                            e => e.AnnualIncrementGrossPine.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.Spruce,
                            e => e.AnnualIncrementGrossSpruce.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.Birch,
                            e => e.AnnualIncrementGrossBirch.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.Aspen,
                            e => e.AnnualIncrementGrossAspen.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.Oak,
                            e => e.AnnualIncrementGrossOak.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.Beech,
                            e => e.AnnualIncrementGrossBeech.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.SouthernBroadleaf,
                            e => e.AnnualIncrementGrossSouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.Contorta,
                            e => e.AnnualIncrementGrossContorta.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.OtherBroadleaf,
                            e => e.AnnualIncrementGrossOtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementGross,
                            SpeciesGroupCode.Larch,
                            e => e.AnnualIncrementGrossLarch.ToNullableDouble());

        // This is the last of the four increment measures, with the same layout: the total first,
        // then ten species.
        map.Property(d => d.AnnualIncrementNetTotal,
            e => e.AnnualIncrementNetTotal.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.Pine,
                            e => e.AnnualIncrementNetPine.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.Spruce,
                            e => e.AnnualIncrementNetSpruce.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.Birch,
                            e => e.AnnualIncrementNetBirch.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.Aspen,
                            e => e.AnnualIncrementNetAspen.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.Oak,
                            e => e.AnnualIncrementNetOak.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.Beech,
                            e => e.AnnualIncrementNetBeech.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.SouthernBroadleaf,
                            e => e.AnnualIncrementNetSouthernBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.Contorta,
                            e => e.AnnualIncrementNetContorta.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.OtherBroadleaf,
                            e => e.AnnualIncrementNetOtherBroadleaf.ToNullableDouble());
        map.SpeciesProperty(d => d.AnnualIncrementNet,
                            SpeciesGroupCode.Larch,
                            e => e.AnnualIncrementNetLarch.ToNullableDouble());

        // GrowthLargeTrees has no species split, so one column maps to one member.
        map.Property(d => d.GrowthLargeTrees,
            e => e.GrowthLargeTrees.ToNullableDouble());

        // The growth percentages pass through as stored, and the map applies no scaling beyond
        // ToNullableDouble. Whatever unit the column holds is the unit GrowthData receives.
        map.Property(d => d.VolumeGrowthPercentage,
            e => e.VolumeGrowthPercentage.ToNullableDouble());

        // The value growth percentage is read the same way as the volume growth percentage, and it
        // is the final rule the builder receives from Configure.
        map.Property(d => d.ValueGrowthPercentage,
            e => e.ValueGrowthPercentage.ToNullableDouble());
    }
}
