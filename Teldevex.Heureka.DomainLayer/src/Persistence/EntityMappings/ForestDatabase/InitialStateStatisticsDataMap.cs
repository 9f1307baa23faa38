/*
 * Supplies the property mapping that turns a stored initial-state statistics row into a domain
 * StatisticsData object. Configure registers fifteen pairs with the builder: for each of volume,
 * diameter, age, stems and height, it maps the average, the standard deviation and the standard
 * error.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Statistics;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase;

/// <summary>
/// Maps between InitialState_StatisticsData table and the domain StatisticsData
/// </summary>
internal class InitialStateStatisticsDataMap : IEntityMap<Statistics.StatisticsData, InitialState_StatisticsData>
{
    public void Configure(PropertyMapBuilder<Statistics.StatisticsData, InitialState_StatisticsData> map)
    {
        // map standard properties
        map.Property(d => d.VolumeStdErr, e => e.VolumeStdErr.ToNullableDouble());
        map.Property(d => d.VolumeStdDev, e => e.VolumeStdDev.ToNullableDouble());
        map.Property(d => d.VolumeAvg, e => e.VolumeAvg.ToNullableDouble());
        map.Property(d => d.DiameterStdErr, e => e.DiameterStdErr.ToNullableDouble());
        map.Property(d => d.DiameterStdDev, e => e.DiameterStdDev.ToNullableDouble());
        map.Property(d => d.DiameterAvg, e => e.DiameterAvg.ToNullableDouble());
        map.Property(d => d.AgeStdErr, e => e.AgeStdErr.ToNullableDouble());
        map.Property(d => d.AgeStdDev, e => e.AgeStdDev.ToNullableDouble());
        map.Property(d => d.AgeAvg, e => e.AgeAvg.ToNullableDouble());
        map.Property(d => d.StemsStdErr, e => e.StemsStdErr.ToNullableDouble());
        map.Property(d => d.StemsStdDev, e => e.StemsStdDev.ToNullableDouble());
        map.Property(d => d.StemsAvg, e => e.StemsAvg.ToNullableDouble());
        map.Property(d => d.HeightStdErr, e => e.HeightStdErr.ToNullableDouble());
        map.Property(d => d.HeightStdDev, e => e.HeightStdDev.ToNullableDouble());
        map.Property(d => d.HeightAvg, e => e.HeightAvg.ToNullableDouble());
    }
}
