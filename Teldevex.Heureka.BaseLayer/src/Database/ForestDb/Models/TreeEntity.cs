/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class TreeEntity
{
    public double? Age { get; set; }
    public double? Diameter { get; set; }
    public double? GPSEast { get; set; }
    public double? GPSNorth { get; set; }
    public double? Height { get; set; }
    public int? OriginalId { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public int SpeciesCode { get; set; }
    public double? Stems { get; set; }
    public Guid TreeGuid { get; set; }
    public int? TreeOrigin { get; set; }
    public int TypeCode { get; set; }
}
