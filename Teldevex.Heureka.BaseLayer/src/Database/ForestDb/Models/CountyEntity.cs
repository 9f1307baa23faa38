/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class CountyEntity
{
    public int DirectCountyCode { get; set; }
    public string? Description { get; set; }
    public int? Region { get; set; }
}
