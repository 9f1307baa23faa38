/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;
using NetTopologySuite.Geometries;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class GIS_Polygon
{
    public Geometry? Shape { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public int Id { get; set; }
    public Guid? StandObjectGuid { get; set; }
}
