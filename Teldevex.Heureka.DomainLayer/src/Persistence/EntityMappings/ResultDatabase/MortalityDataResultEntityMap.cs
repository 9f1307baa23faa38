/*
 * Declares which simulated mortality values become which result-record columns, one call per
 * column, all inside a single Configure method. The domain side (d) is read from MortalityData and
 * the record side (e) from MortalityDataEntity. Totals go through Property, while per-species
 * values go through SpeciesProperty, which adds a SpeciesGroupCode to pick one group's share out
 * of a domain member. Every record-side expression is passed through ToNullableDouble. The class
 * holds no state, so the outcome depends only on the calls made on the builder it is handed.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase
{
	internal class MortalityDataResultEntityMap: IEntityMap<MortalityData, MortalityDataEntity>
	{
		/// <summary>
		/// Only registers pairings on the supplied builder and returns nothing, so any column not
		/// named here is absent from this map. The calls fall into four blocks: ordinary mortality
		/// totals, ordinary mortality per species, wind mortality, and damaged saplings.
		/// </summary>
		public void Configure(PropertyMapBuilder<MortalityData, MortalityDataEntity> map)
		{
			//Mortality
			map.Property(d => d.MortalityVolumeTotal, e => e.MortalityVolumeTotal.ToNullableDouble());
			// Stem count and basal area totals follow the same pattern as volume, each with its
			// own dedicated record column and no species code.
			map.Property(d => d.MortalityStemsTotal, e => e.MortalityStemsTotal.ToNullableDouble());
			map.Property(d => d.MortalityBasalAreaTotal, e => e.MortalityBasalAreaTotal.ToNullableDouble());
			// Each per-species line pairs one domain member plus a group code with one column; for
			// example, MortalityVolume with Spruce goes to MortalityVolumeSpruce. The same ten
			// groups repeat in the same order for every per-species member, so a group with no
			// line in a block gets no column for that member.
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.Pine, e => e.MortalityVolumePine.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.Spruce, e => e.MortalityVolumeSpruce.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.Birch, e => e.MortalityVolumeBirch.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.Aspen, e => e.MortalityVolumeAspen.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.Oak, e => e.MortalityVolumeOak.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.Beech, e => e.MortalityVolumeBeech.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.SouthernBroadleaf, e => e.MortalityVolumeSouthernBroadleaf.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.Contorta, e => e.MortalityVolumeContorta.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.OtherBroadleaf, e => e.MortalityVolumeOtherBroadleaf.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityVolume, SpeciesGroupCode.Larch, e => e.MortalityVolumeLarch.ToNullableDouble());
			// Stems per species uses the same ten group codes as volume, so each column here sits
			// beside its volume twin in the block above.
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.Pine, e => e.MortalityStemsPine.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.Spruce, e => e.MortalityStemsSpruce.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.Birch, e => e.MortalityStemsBirch.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.Aspen, e => e.MortalityStemsAspen.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.Oak, e => e.MortalityStemsOak.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.Beech, e => e.MortalityStemsBeech.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.SouthernBroadleaf, e => e.MortalityStemsSouthernBroadleaf.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.Contorta, e => e.MortalityStemsContorta.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.OtherBroadleaf, e => e.MortalityStemsOtherBroadleaf.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityStems, SpeciesGroupCode.Larch, e => e.MortalityStemsLarch.ToNullableDouble());
			// Basal area per species completes the three ordinary mortality measures, again as ten
			// lines with the same group order.
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.Pine, e => e.MortalityBasalAreaPine.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.Spruce, e => e.MortalityBasalAreaSpruce.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.Birch, e => e.MortalityBasalAreaBirch.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.Aspen, e => e.MortalityBasalAreaAspen.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.Oak, e => e.MortalityBasalAreaOak.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.Beech, e => e.MortalityBasalAreaBeech.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.SouthernBroadleaf, e => e.MortalityBasalAreaSouthernBroadleaf.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.Contorta, e => e.MortalityBasalAreaContorta.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.OtherBroadleaf, e => e.MortalityBasalAreaOtherBroadleaf.ToNullableDouble());
			map.SpeciesProperty(d => d.MortalityBasalArea, SpeciesGroupCode.Larch, e => e.MortalityBasalAreaLarch.ToNullableDouble());
			//WindMortality
			map.Property(d => d.WindMortalityVolumeTotal, e => e.WindMortalityVolumeTotal.ToNullableDouble());
			// Wind mortality is mapped for volume only, as one total plus ten per-species columns;
			// stems and basal area lost to wind have no lines in this map.
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.Pine, e => e.WindMortalityVolumePine.ToNullableDouble());
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.Spruce, e => e.WindMortalityVolumeSpruce.ToNullableDouble());
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.Birch, e => e.WindMortalityVolumeBirch.ToNullableDouble());
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.Aspen, e => e.WindMortalityVolumeAspen.ToNullableDouble());
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.Oak, e => e.WindMortalityVolumeOak.ToNullableDouble());
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.Beech, e => e.WindMortalityVolumeBeech.ToNullableDouble());
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.SouthernBroadleaf, e => e.WindMortalityVolumeSouthernBroadleaf.ToNullableDouble());
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.Contorta, e => e.WindMortalityVolumeContorta.ToNullableDouble());
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.OtherBroadleaf, e => e.WindMortalityVolumeOtherBroadleaf.ToNullableDouble());
			map.SpeciesProperty(d => d.WindMortalityVolume, SpeciesGroupCode.Larch, e => e.WindMortalityVolumeLarch.ToNullableDouble());
			// Saplings that are damaged but not dead form a single count with no species split,
			// and like every other column here it passes through ToNullableDouble.
			map.Property(d => d.NbDamagedNotDeadSaplings, e => e.NbDamagedNotDeadSaplings.ToNullableDouble());
		}
	}
}
