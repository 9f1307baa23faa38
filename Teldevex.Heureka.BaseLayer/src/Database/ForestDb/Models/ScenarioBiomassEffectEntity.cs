/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class ScenarioBiomassEffectEntity
{
    public Guid ScenarioBiomassEffectGuid { get; set; }
    public Guid ScenarioCellGuid { get; set; }
    public int Species { get; set; }
    public int SoilMoisture { get; set; }
    public double a { get; set; }
    public double b { get; set; }
    public double c { get; set; }
    public double? aCo2 { get; set; }
    public double? bCo2 { get; set; }
    public double? cCo2 { get; set; }
}
