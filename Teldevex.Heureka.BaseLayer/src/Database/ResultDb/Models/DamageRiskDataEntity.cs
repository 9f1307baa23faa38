/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class DamageRiskDataEntity
{
    public long ResultGuid { get; set; }
    public float? RootRotBasalAreaAfter { get; set; }
    public float? RootRotBasalAreaBefore { get; set; }
    public float? RootRotPotentialVolumeAfter { get; set; }
    public float? RootRotPotentialVolumeBefore { get; set; }
    public float? RootRotStemsAfter { get; set; }
    public float? RootRotStemsBefore { get; set; }
    public float? SpruceBarkBeetleAfter { get; set; }
    public float? SpruceBarkBeetleBefore { get; set; }
    public float? StormIndex2After { get; set; }
    public float? StormIndex2Before { get; set; }
    public float? StormIndexNoExposureAfter { get; set; }
    public float? StormIndexNoExposureBefore { get; set; }
}
