/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class RT_KlimatzonEntity
{
    public int Id { get; set; }
    public int? KLIMATZON { get; set; }
    public byte[]? Shape { get; set; }
}
