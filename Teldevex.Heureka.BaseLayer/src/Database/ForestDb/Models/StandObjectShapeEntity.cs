/*
 * An outline of a stand object as the stand register import writes it (dsForest's StandObjectShape: a
 * polygon as text, and whether it is a hole); a row number keys it.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class StandObjectShapeEntity
{
    public int Id { get; set; }
    public Guid StandObjectGuid { get; set; }
    public string? Shape { get; set; }
    public bool? Hole { get; set; }
}
