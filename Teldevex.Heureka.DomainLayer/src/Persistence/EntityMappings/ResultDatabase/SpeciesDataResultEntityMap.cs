/*
 * Fills the per-species figures of the forest model from stored result rows. One map type links
 * each of eight figures, for each of ten species groups, from a species-keyed slot on SpeciesData
 * to one matching column of SpeciesDataEntity, passing the value through ToNullableDouble. Every
 * column read here carries the Before suffix, so this map fills the model only from those columns.
 * All the work happens in a single Configure call, which hands eighty registrations to the
 * PropertyMapBuilder it receives. The class holds no state of its own.
 */
namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase {
	using DomainLayer.Forest;
	using BaseLayer.Database.ResultDb.Models;
	using BaseLayer.Utilities.Extensions;
	using DomainLayer.CommonForestModels;

	/// <summary>
	/// Implements IEntityMap for the pair SpeciesData and SpeciesDataEntity. It is internal, so
	/// only its own assembly can see it. It has no fields, so everything it contributes comes from
	/// the registrations that Configure makes.
	/// </summary>
	internal class SpeciesDataResultEntityMap : IEntityMap<SpeciesData, SpeciesDataEntity>
	{
		/// <summary>
		/// Makes one SpeciesProperty call per figure and species group. The first lambda picks the
		/// model figure, the species code picks the slot within it, and the last lambda reads and
		/// converts the entity column. Ten groups times eight figures gives eighty calls. Every
		/// column lambda yields the same type after ToNullableDouble, so the compiler accepts a
		/// column paired with the wrong species code or figure. Check each line by eye against its
		/// neighbours when adding or editing one.
		/// </summary>
		public void Configure(PropertyMapBuilder<SpeciesData, SpeciesDataEntity> map)
		{
			// Basal area block. Every block lists the groups in the same order: Pine, Spruce,
			// Birch, Aspen, Oak, Beech, SouthernBroadleaf, Contorta, OtherBroadleaf, Larch. Each
			// species code must appear with a column whose name contains that same species; for
			// example, Birch here pairs with BasalAreaBirchBefore.
			map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Pine, e => e.BasalAreaPineBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Spruce, e => e.BasalAreaSpruceBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Birch, e => e.BasalAreaBirchBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Aspen, e => e.BasalAreaAspenBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Oak, e => e.BasalAreaOakBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Beech, e => e.BasalAreaBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.SouthernBroadleaf, e => e.BasalAreaSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Contorta, e => e.BasalAreaContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.OtherBroadleaf, e => e.BasalAreaOtherBroadleafBefore.ToNullableDouble());
            // A new species group needs a SpeciesGroupCode, a Before column on the entity for each
            // figure, and one line in each of the eight blocks. Leaving a block out leaves that
            // figure without a mapping for the group here.
            map.SpeciesProperty(d => d.BasalArea, SpeciesGroupCode.Larch, e => e.BasalAreaLarchBefore.ToNullableDouble());

			// Stem counts take the same ToNullableDouble conversion as every other figure in this
			// map; counts get no separate conversion.
			map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Pine, e => e.NoOfStemsPineBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Spruce, e => e.NoOfStemsSpruceBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Birch, e => e.NoOfStemsBirchBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Aspen, e => e.NoOfStemsAspenBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Oak, e => e.NoOfStemsOakBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Beech, e => e.NoOfStemsBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.SouthernBroadleaf, e => e.NoOfStemsSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Contorta, e => e.NoOfStemsContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.OtherBroadleaf, e => e.NoOfStemsOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.NoOfStems, SpeciesGroupCode.Larch, e => e.NoOfStemsLarchBefore.ToNullableDouble());

            // Total volume per group. The next block reads a separate set of columns for volume
            // without overstorey, and the two figures are filled independently, so neither is
            // derived from the other in this map.
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Pine, e => e.VolumePineBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Spruce, e => e.VolumeSpruceBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Birch, e => e.VolumeBirchBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Aspen, e => e.VolumeAspenBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Oak, e => e.VolumeOakBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Beech, e => e.VolumeBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.SouthernBroadleaf, e => e.VolumeSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Contorta, e => e.VolumeContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.OtherBroadleaf, e => e.VolumeOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.Volume, SpeciesGroupCode.Larch, e => e.VolumeLarchBefore.ToNullableDouble());

            // VolumeExclOverstorey has its own column per group. Pointing it at a Volume column by
            // mistake would still compile and would make the two figures equal.
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Pine, e => e.VolumeExclOverstoreyPineBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Spruce, e => e.VolumeExclOverstoreySpruceBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Birch, e => e.VolumeExclOverstoreyBirchBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Aspen, e => e.VolumeExclOverstoreyAspenBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Oak, e => e.VolumeExclOverstoreyOakBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Beech, e => e.VolumeExclOverstoreyBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.SouthernBroadleaf, e => e.VolumeExclOverstoreySouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Contorta, e => e.VolumeExclOverstoreyContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.OtherBroadleaf, e => e.VolumeExclOverstoreyOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.VolumeExclOverstorey, SpeciesGroupCode.Larch, e => e.VolumeExclOverstoreyLarchBefore.ToNullableDouble());

            // Mean age per group, read from the MeanAge Before columns in the same species order
            // as above.
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Pine, e => e.MeanAgePineBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Spruce, e => e.MeanAgeSpruceBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Birch, e => e.MeanAgeBirchBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Aspen, e => e.MeanAgeAspenBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Oak, e => e.MeanAgeOakBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Beech, e => e.MeanAgeBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.SouthernBroadleaf, e => e.MeanAgeSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Contorta, e => e.MeanAgeContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.OtherBroadleaf, e => e.MeanAgeOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanAge, SpeciesGroupCode.Larch, e => e.MeanAgeLarchBefore.ToNullableDouble());

            // Mean diameter per group. Like every figure here, it reads one column per group and
            // combines nothing across groups.
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Pine, e => e.MeanDiameterPineBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Spruce, e => e.MeanDiameterSpruceBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Birch, e => e.MeanDiameterBirchBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Aspen, e => e.MeanDiameterAspenBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Oak, e => e.MeanDiameterOakBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Beech, e => e.MeanDiameterBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.SouthernBroadleaf, e => e.MeanDiameterSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Contorta, e => e.MeanDiameterContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.OtherBroadleaf, e => e.MeanDiameterOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanDiameter, SpeciesGroupCode.Larch, e => e.MeanDiameterLarchBefore.ToNullableDouble());

            // MeanHeight and the plant-plot height below are distinct model figures with distinct
            // columns, so keep their species lines from being crossed.
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Pine, e => e.MeanHeightPineBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Spruce, e => e.MeanHeightSpruceBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Birch, e => e.MeanHeightBirchBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Aspen, e => e.MeanHeightAspenBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Oak, e => e.MeanHeightOakBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Beech, e => e.MeanHeightBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.SouthernBroadleaf, e => e.MeanHeightSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Contorta, e => e.MeanHeightContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.OtherBroadleaf, e => e.MeanHeightOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.MeanHeight, SpeciesGroupCode.Larch, e => e.MeanHeightLarchBefore.ToNullableDouble());

            // The eighth figure, the arithmetic mean height for plant plots, completes the set. It
            // follows the same ten-group pattern, and Larch on the last line closes every block.
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Pine, e => e.ArithmeticMeanHeightPlantPlotsPineBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Spruce, e => e.ArithmeticMeanHeightPlantPlotsSpruceBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Birch, e => e.ArithmeticMeanHeightPlantPlotsBirchBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Aspen, e => e.ArithmeticMeanHeightPlantPlotsAspenBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Oak, e => e.ArithmeticMeanHeightPlantPlotsOakBefore.ToNullableDouble());
			map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Beech, e => e.ArithmeticMeanHeightPlantPlotsBeechBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.SouthernBroadleaf, e => e.ArithmeticMeanHeightPlantPlotsSouthernBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Contorta, e => e.ArithmeticMeanHeightPlantPlotsContortaBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.OtherBroadleaf, e => e.ArithmeticMeanHeightPlantPlotsOtherBroadleafBefore.ToNullableDouble());
            map.SpeciesProperty(d => d.ArithmeticMeanHeightPlantPlots, SpeciesGroupCode.Larch, e => e.ArithmeticMeanHeightPlantPlotsLarchBefore.ToNullableDouble());
        }
	}
}
