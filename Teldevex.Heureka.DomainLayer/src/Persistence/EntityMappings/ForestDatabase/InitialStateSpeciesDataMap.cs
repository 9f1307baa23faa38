/*
 * Connects each per-species statistic of the domain SpeciesData to its own column on the flat
 * InitialState_SpeciesData entity. On the domain side a statistic is addressed by a property
 * together with a SpeciesGroupCode. On the stored side every statistic-and-species pair is a
 * separate property. Configure makes one SpeciesProperty call per pair: nine statistics times
 * eleven species groups gives ninety-nine calls, all made on the same builder. The mapping holds
 * no state of its own; everything it declares is handed to the PropertyMapBuilder it receives.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase {

    /// <summary>
    /// Implements IEntityMap with the domain type first and the stored entity second, which is why
    /// the lambdas below take d as SpeciesData and e as InitialState_SpeciesData; being internal,
    /// it can only be used inside this assembly.
    /// </summary>
    internal class InitialStateSpeciesDataMap : IEntityMap<SpeciesData, InitialState_SpeciesData> {

        /// <summary>
        /// Every SpeciesProperty call passes three things: a selector for the domain statistic, the
        /// species group code that picks one entry of that statistic, and a selector for the one
        /// entity column that holds it. Because each call names its own column, the correctness of
        /// the mapping rests on the code and the column suffix agreeing on every line.
        /// </summary>
        public void Configure(PropertyMapBuilder<SpeciesData, InitialState_SpeciesData> map) {
            // Basal area comes first. Each statistic block lists the groups in the same order:
            // Unknown, Pine, Spruce, Birch, Aspen, Oak, Beech, SouthernBroadleaf, Contorta,
            // OtherBroadleaf, Larch. Keeping that order makes a missing or mismatched line easy to
            // spot. For example, the Spruce line ties BasalArea for SpeciesGroupCode.Spruce to
            // BasalArea_Spruce and to no other column.
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Unknown, e => e.BasalArea_Unknown);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Pine, e => e.BasalArea_Pine);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Spruce, e => e.BasalArea_Spruce);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Birch, e => e.BasalArea_Birch);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Aspen, e => e.BasalArea_Aspen);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Oak, e => e.BasalArea_Oak);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Beech, e => e.BasalArea_Beech);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.SouthernBroadleaf, e => e.BasalArea_SouthernBroadleaf);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Contorta, e => e.BasalArea_Contorta);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.OtherBroadleaf, e => e.BasalArea_OtherBroadleaf);
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Larch, e => e.BasalArea_Larch);
            // Stem counts follow the same eleven-group pattern, so the NoOfStems_ suffix on each
            // line must match the code passed beside it.
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Unknown, e => e.NoOfStems_Unknown);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Pine, e => e.NoOfStems_Pine);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Spruce, e => e.NoOfStems_Spruce);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Birch, e => e.NoOfStems_Birch);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Aspen, e => e.NoOfStems_Aspen);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Oak, e => e.NoOfStems_Oak);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Beech, e => e.NoOfStems_Beech);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.SouthernBroadleaf, e => e.NoOfStems_SouthernBroadleaf);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Contorta, e => e.NoOfStems_Contorta);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.OtherBroadleaf, e => e.NoOfStems_OtherBroadleaf);
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Larch, e => e.NoOfStems_Larch);
            // Total volume per group; the next block stores a second volume figure, so the two
            // must not be swapped when editing.
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Unknown, e => e.Volume_Unknown);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Pine, e => e.Volume_Pine);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Spruce, e => e.Volume_Spruce);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Birch, e => e.Volume_Birch);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Aspen, e => e.Volume_Aspen);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Oak, e => e.Volume_Oak);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Beech, e => e.Volume_Beech);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.SouthernBroadleaf, e => e.Volume_SouthernBroadleaf);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Contorta, e => e.Volume_Contorta);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.OtherBroadleaf, e => e.Volume_OtherBroadleaf);
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Larch, e => e.Volume_Larch);
            // Volume excluding the overstorey is kept apart from Volume above, with its own eleven
            // columns. Each group therefore carries two volume values, and both are mapped.
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Unknown, e => e.VolumeExclOverstorey_Unknown);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Pine, e => e.VolumeExclOverstorey_Pine);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Spruce, e => e.VolumeExclOverstorey_Spruce);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Birch, e => e.VolumeExclOverstorey_Birch);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Aspen, e => e.VolumeExclOverstorey_Aspen);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Oak, e => e.VolumeExclOverstorey_Oak);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Beech, e => e.VolumeExclOverstorey_Beech);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.SouthernBroadleaf, e => e.VolumeExclOverstorey_SouthernBroadleaf);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Contorta, e => e.VolumeExclOverstorey_Contorta);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.OtherBroadleaf, e => e.VolumeExclOverstorey_OtherBroadleaf);
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Larch, e => e.VolumeExclOverstorey_Larch);
            // Mean age per group maps to MeanAge_ columns and is separate from the real mean age
            // block that follows.
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Unknown, e => e.MeanAge_Unknown);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Pine, e => e.MeanAge_Pine);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Spruce, e => e.MeanAge_Spruce);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Birch, e => e.MeanAge_Birch);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Aspen, e => e.MeanAge_Aspen);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Oak, e => e.MeanAge_Oak);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Beech, e => e.MeanAge_Beech);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.SouthernBroadleaf, e => e.MeanAge_SouthernBroadleaf);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Contorta, e => e.MeanAge_Contorta);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.OtherBroadleaf, e => e.MeanAge_OtherBroadleaf);
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Larch, e => e.MeanAge_Larch);
            // RealMeanAgeExclOverstorey is stored in columns named RealMeanAge_ followed by the
            // group, without the ExclOverstorey part. A search for the domain name will not turn
            // up these columns, and a rename on either side has to be carried over to all eleven
            // lines by hand.
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.Unknown, e => e.RealMeanAge_Unknown);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.Pine, e => e.RealMeanAge_Pine);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.Spruce, e => e.RealMeanAge_Spruce);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.Birch, e => e.RealMeanAge_Birch);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.Aspen, e => e.RealMeanAge_Aspen);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.Oak, e => e.RealMeanAge_Oak);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.Beech, e => e.RealMeanAge_Beech);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.SouthernBroadleaf, e => e.RealMeanAge_SouthernBroadleaf);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.Contorta, e => e.RealMeanAge_Contorta);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.OtherBroadleaf, e => e.RealMeanAge_OtherBroadleaf);
            map.SpeciesProperty(d => d.RealMeanAgeExclOverstorey, SpeciesGroupCode.Larch, e => e.RealMeanAge_Larch);
            // Mean diameter per group, again one line per species group code and one column per
            // line.
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Unknown, e => e.MeanDiameter_Unknown);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Pine, e => e.MeanDiameter_Pine);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Spruce, e => e.MeanDiameter_Spruce);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Birch, e => e.MeanDiameter_Birch);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Aspen, e => e.MeanDiameter_Aspen);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Oak, e => e.MeanDiameter_Oak);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Beech, e => e.MeanDiameter_Beech);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.SouthernBroadleaf, e => e.MeanDiameter_SouthernBroadleaf);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Contorta, e => e.MeanDiameter_Contorta);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.OtherBroadleaf, e => e.MeanDiameter_OtherBroadleaf);
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Larch, e => e.MeanDiameter_Larch);
            // MeanHeight maps to MeanHeight_ columns and is separate from the plant-plot
            // arithmetic mean height that closes the method.
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Unknown, e => e.MeanHeight_Unknown);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Pine, e => e.MeanHeight_Pine);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Spruce, e => e.MeanHeight_Spruce);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Birch, e => e.MeanHeight_Birch);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Aspen, e => e.MeanHeight_Aspen);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Oak, e => e.MeanHeight_Oak);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Beech, e => e.MeanHeight_Beech);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.SouthernBroadleaf, e => e.MeanHeight_SouthernBroadleaf);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Contorta, e => e.MeanHeight_Contorta);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.OtherBroadleaf, e => e.MeanHeight_OtherBroadleaf);
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Larch, e => e.MeanHeight_Larch);
            // This is the last statistic. The arithmetic mean height from plant plots gets its own
            // eleven columns, distinct from MeanHeight. A new species group would need a column
            // and a line here, as in each of the eight blocks above, to reach nine lines in all.
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Unknown, e => e.ArithmeticMeanHeightPlantPlots_Unknown);
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Pine, e => e.ArithmeticMeanHeightPlantPlots_Pine);
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Spruce, e => e.ArithmeticMeanHeightPlantPlots_Spruce);
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Birch, e => e.ArithmeticMeanHeightPlantPlots_Birch);
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Aspen, e => e.ArithmeticMeanHeightPlantPlots_Aspen);
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Oak, e => e.ArithmeticMeanHeightPlantPlots_Oak);
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Beech, e => e.ArithmeticMeanHeightPlantPlots_Beech);
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.SouthernBroadleaf, e => e.ArithmeticMeanHeightPlantPlots_SouthernBroadleaf);
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Contorta, e => e.ArithmeticMeanHeightPlantPlots_Contorta);
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.OtherBroadleaf, e => e.ArithmeticMeanHeightPlantPlots_OtherBroadleaf);
            // Larch ends every block. Completing it here brings the total to ninety-nine pairs,
            // each statistic having exactly one line per group.
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Larch, e => e.ArithmeticMeanHeightPlantPlots_Larch);
        }
    }
}
