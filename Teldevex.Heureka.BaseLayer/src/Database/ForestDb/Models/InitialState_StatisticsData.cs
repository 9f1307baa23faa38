/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InitialState_StatisticsData
{
    public float? AgeAvg { get; set; }
    public float? AgeStdDev { get; set; }
    public float? AgeStdErr { get; set; }
    public float? DiameterAvg { get; set; }
    public float? DiameterStdDev { get; set; }
    public float? DiameterStdErr { get; set; }
    public float? HeightAvg { get; set; }
    public float? HeightStdDev { get; set; }
    public float? HeightStdErr { get; set; }
    public float? StemsAvg { get; set; }
    public float? StemsStdDev { get; set; }
    public float? StemsStdErr { get; set; }
    public float? VolumeAvg { get; set; }
    public float? VolumeStdDev { get; set; }
    public float? VolumeStdErr { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
}
