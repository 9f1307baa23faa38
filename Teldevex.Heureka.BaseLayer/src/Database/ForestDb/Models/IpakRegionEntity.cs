/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class IpakRegionEntity
{
    public bool Coast { get; set; }
    public bool Continental { get; set; }
    public bool Gotland { get; set; }
    public bool Maritime { get; set; }
    public int PartOfSweden { get; set; }
    public bool Region5 { get; set; }
    public bool SouthEast { get; set; }
    public int IpakRegion { get; set; }
}
