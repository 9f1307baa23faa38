/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InitialState_DamageRiskData
{
    public double RootRotBasalArea { get; set; }
    public double RootRotPotentialVolume { get; set; }
    public double RootRotStems { get; set; }
    public double SpruceBarkBeetle { get; set; }
    public double StormIndex2 { get; set; }
    public double StormIndexExposure { get; set; }
    public double StormIndexNoExposure { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
}
