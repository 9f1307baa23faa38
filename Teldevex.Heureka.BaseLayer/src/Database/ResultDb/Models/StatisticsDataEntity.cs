/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class StatisticsDataEntity
{
    public float? AgeAvgBefore { get; set; }
    public float? AgeStdDevBefore { get; set; }
    public float? AgeStdErrBefore { get; set; }
    public float? DiameterAvgBefore { get; set; }
    public float? DiameterStdDevBefore { get; set; }
    public float? DiameterStdErrBefore { get; set; }
    public float? HeightAvgBefore { get; set; }
    public float? HeightStdDevBefore { get; set; }
    public float? HeightStdErrBefore { get; set; }
    public long ResultGuid { get; set; }
    public float? StemsAvgBefore { get; set; }
    public float? StemsStdDevBefore { get; set; }
    public float? StemsStdErrBefore { get; set; }
    public float? VolumeAvgBefore { get; set; }
    public float? VolumeStdDevBefore { get; set; }
    public float? VolumeStdErrBefore { get; set; }
}
